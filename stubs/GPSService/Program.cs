// Stand-in for GPSService, the web service that the EmployeeRota app calls
// (POST /GPSService/Service1.asmx/<Function>IncludeProject): real logic over an in-memory SQLite
// database that seed.sql fills at each start. Options: --urls (loopback), --version N (the service
// version that GetVersion reports, default 1020), --customer NAME (the customer name it reports).
namespace GPSService;

public static class Program
{
    public static void Main(string[] args) => Build(args).Run();

    public static WebApplication Build(string[] args)
    {
        WebApplicationBuilder builder = WebApplication.CreateBuilder(args);
        Service service = new(builder.Configuration["version"] ?? "1020", builder.Configuration["customer"] ?? "Acme Care Ltd");
        builder.Services.AddSingleton(service);

        WebApplication app = builder.Build();
        app.MapPost("/GPSService/Service1.asmx/{function}", async (string function, HttpRequest request) =>
        {
            IFormCollection form = request.HasFormContentType ? await request.ReadFormAsync() : FormCollection.Empty;
            string reply = service.Call(function, form);
            return reply == null
                ? Results.StatusCode(500)
                : Results.Text("<?xml version=\"1.0\" encoding=\"utf-8\"?>\n<string xmlns=\"http://tempuri.org/\">;;;" + reply + ";;;</string>", "text/xml", System.Text.Encoding.UTF8);
        });
        return app;
    }
}
