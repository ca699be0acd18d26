/*
 * Bindable zoom value, starting at 100 to match the lowest point of the zoom bar.
 */
using GalaSoft.MvvmLight;

namespace FendaRio.ViewModel
{
    /// <summary>
    /// 缩放进度条的值（百分比）
    /// </summary>
    public class ProgressValueViewModel : ObservableObject
    {
        private double proValue = 100;

        public double ProValue { get { return proValue; } set { Set(ref proValue, value); } }
    }
}
