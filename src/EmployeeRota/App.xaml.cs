namespace EmployeeRota;

public partial class App : Application
{
}
