// PLACEHOLDER: to be written by its owner
namespace FendaRio.PaperPen
{
    public class CompareInfo
    {
    }
}
