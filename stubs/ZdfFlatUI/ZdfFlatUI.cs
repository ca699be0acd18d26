// Stand-in for the two ZdfFlatUI controls the XAML uses (the library is not served here):
// plain WPF controls with the same names.
using System.Windows.Controls;

namespace ZdfFlatUI
{
    public class FlatSilder : Slider { }

    public class CircleProgressBar : ProgressBar { }
}
