/*
 * Paper-pen correction and connection states. The first two STATUS_TYPE values take their numbers
 * from PENSTATU_TYPE; the remaining ones are fixed at 2 to 4.
 */
using System.Windows;
using System.Windows.Controls;

using FendaRio.Models;
using FendaRio.Common;
using FendaRio.views;
using FendaRio.ViewModel;

namespace FendaRio.PaperPen
{
    public enum STATUS_TYPE
    {
        //未批改 与 学生端状态一致
        NoSubmit = PENSTATU_TYPE.UnSubmit,
        HadSubmit = PENSTATU_TYPE.Submited,
        NoCorrect = 2,
        Correcting = 3,
        HadCorrect = 4,
    }

    public enum CONNECT_TYPE
    {
        ONLINE = 1,
        OFFLINE = 0,
        UNCONNECT = 2,
    }

}
