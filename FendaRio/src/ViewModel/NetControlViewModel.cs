/*
 * Bindable network-control state; Set raises PropertyChanged only when the value really changes.
 */
using GalaSoft.MvvmLight;

namespace FendaRio.ViewModel
{
    /// <summary>
    /// 网络管控开关
    /// </summary>
    public class NetControlViewModel : ObservableObject
    {
        private bool? isOn = false;

        public bool? IsOn { get { return isOn; } set { Set(ref isOn, value); } }
    }
}
