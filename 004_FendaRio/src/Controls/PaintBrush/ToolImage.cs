// PLACEHOLDER: to be written by its owner
namespace FendaRio.Controls.PaintBrush
{
    public class ToolImage
    {
    }
}
