/*
 * Holds one student's record of how a task was actually finished as five strings, with no parsing
 * of status or time, and each property just reads and writes its own backing field.
 */
namespace FendaRio.Models {
    using GalaSoft.MvvmLight;


    /// <summary>
    /// 学生提交模型-任务实际完成状况
    /// </summary>
    public class StudentSubmitFinishModel : ObservableObject {
        /// <summary>
        /// The setters assign these fields directly and never call the change notification from the
        /// ObservableObject base.
        /// </summary>
        private string _id;
        private string _name;
        private string _status;
        private string _time;
        private string _studentid;

        public string id {
            get => _id;
            set => _id = value;
        }
        public string name {
            get => _name;
            set => _name = value;
        }
        public string status {
            get => _status;
            set => _status = value;
        }
        public string time {
            get => _time;
            set => _time = value;
        }
        public string studentid {
            get => _studentid;
            set => _studentid = value;
        }
    }
}
