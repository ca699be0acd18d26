/*
 * Contract for a temp-subject item: expand change, restart, close, answer ID.
 */
namespace FendaRio.Controls.TempItems
{
    public interface ITempSubject
    {
        void OnExpandValueChange(double value);
        void ReSatrt();

        void CloseWin();

        string GetAnsId();
    }
}
