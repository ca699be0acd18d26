/*
 * Bindable pair of practice status and practice type. Each setter notifies bindings only on a real
 * change, and both start at their enums' default values.
 */
using FendaRio.Protocol;
using GalaSoft.MvvmLight;

namespace FendaRio.ViewModel
{
    /// <summary>
    /// 课堂练习的状态和类型
    /// </summary>
    public class RandomAnswerViewModel : ObservableObject
    {
        private TEMP_STATUS_TYPE statusType;
        private PRACTICE_TYPE practiceType;

        public TEMP_STATUS_TYPE StatusType { get { return statusType; } set { Set(ref statusType, value); } }
        public PRACTICE_TYPE PracticeType { get { return practiceType; } set { Set(ref practiceType, value); } }
    }
}
