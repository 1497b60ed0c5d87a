using Camera.MAUI;
#if ANDROID
using Shiny;
#endif

namespace EmployeeRota
{
    public static class MauiProgram
    {
        public static MauiApp CreateMauiApp()
        {
            MauiAppBuilder builder = MauiApp.CreateBuilder();
            builder.UseMauiApp<App>();
            builder.UseMauiCameraView();
#if ANDROID
            builder.UseShiny();
            builder.Services.AddPush<PushDelegate>();
#endif
            return builder.Build();
        }
    }
}
