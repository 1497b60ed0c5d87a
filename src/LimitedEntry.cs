/*
 * Extends the MAUI Entry text box with public fields for a validation type, a minimum, a maximum
 * and a last integer value, which this class stores but never reads.
 */
using Microsoft.Maui.Controls;
using Microsoft.Maui.Controls.Xaml;
using EmployeeRota.Views;

#nullable enable
namespace EmployeeRota.Views
{
    using System.Runtime.CompilerServices;
    using Microsoft.Maui.Controls;
    using Microsoft.Maui.Controls.Shapes;
    using Microsoft.Maui.Graphics;

    [XamlCompilation(XamlCompilationOptions.Skip)]
    public class LimitedEntry : Entry
    {
        public int lastValue;
#nullable disable
        public string validationType = "";
        public string min = "";
        public string max = "";
#nullable restore
    }
}
