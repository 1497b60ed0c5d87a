/*
 * Adds two string fields, both starting empty, to the MAUI Button; the class only stores them and,
 * lacking an access modifier, is internal to its assembly.
 */
using Microsoft.Maui.Controls;
using Microsoft.Maui.Controls.Xaml;

namespace EmployeeRota.Views
{
    using System.Runtime.CompilerServices;
    using Microsoft.Maui.Controls;
    using Microsoft.Maui.Controls.Shapes;
    using Microsoft.Maui.Graphics;

    [XamlCompilation(XamlCompilationOptions.Compile)]
    class MyButton : Button
    {
#nullable disable
        public string szTag = "";
        public string szType = "";
#nullable restore
    }
#nullable disable
}
