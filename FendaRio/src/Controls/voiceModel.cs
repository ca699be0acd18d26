/*
 * Holds one observable double, Value, and raises PropertyChanged on every set, even when the new
 * value equals the old one.
 */
using GalaSoft.MvvmLight;

namespace FendaRio.Controls
{
    class voiceModel : ObservableObject
    {
        private double _value;
        public voiceModel() { }

        public double Value
        {
            get
            {
                return _value;
            }
            set
            {
                _value = value;
                RaisePropertyChanged(() => Value);
            }
        }           
    }
}
