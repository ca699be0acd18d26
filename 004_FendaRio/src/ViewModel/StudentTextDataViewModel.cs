// PLACEHOLDER: to be written by its owner
namespace FendaRio.ViewModel
{
    public class StudentTextDataViewModel
    {
    }
}
