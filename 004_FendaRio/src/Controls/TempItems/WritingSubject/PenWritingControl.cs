// PLACEHOLDER: to be written by its owner
namespace FendaRio.Controls.TempItems.WritingSubject
{
    public class PenWritingControl : System.Windows.Window
    {
    }
}
