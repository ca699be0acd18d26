/*
 * Paper-pen answer statuses; STATUS_TYPE takes its first two values from here.
 */
namespace FendaRio.Models
{
    public enum PENSTATU_TYPE
    {
        UnSubmit,
        Submited,
        Pulling,
        Pulled,
        Correcting,
        Corrected,
        NoAnswer,
        Answered,
        WaitJudge,
        Judged
    }
}
