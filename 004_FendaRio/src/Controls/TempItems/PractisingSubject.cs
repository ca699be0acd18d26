// PLACEHOLDER: to be written by its owner
namespace FendaRio.Controls.TempItems
{
    public class PractisingSubject : System.Windows.Window
    {
    }
}
