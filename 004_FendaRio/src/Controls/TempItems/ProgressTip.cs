// PLACEHOLDER: to be written by its owner
namespace FendaRio.Controls.TempItems
{
    public class ProgressTip : System.Windows.Controls.UserControl
    {
    }
}
