using FendaRio.Models;
using GalaSoft.MvvmLight;

namespace FendaRio.PaperPen
{
    /// <summary>
    /// 学生卡片（AnswerDrawControl）的数据
    /// </summary>
    public class PaperPenModel : ObservableObject
    {
        private int index;
        private string uid;
        private string nicename;
        private string isChecked = "false";
        private string duration = "0";
        private string showDuration = "";
        private string status = "";
        private PENSTATU_TYPE statu_type = PENSTATU_TYPE.UnSubmit;

        /// <summary>
        /// 卡片在列表中的位置
        /// </summary>
        public int Index { get { return index; } set { Set(ref index, value); } }

        public string Uid { get { return uid; } set { Set(ref uid, value); } }

        public string Nicename { get { return nicename; } set { Set(ref nicename, value); } }

        /// <summary>
        /// 对比时是否选中，"true"或"false"，与卡片的勾选框双向绑定
        /// </summary>
        public string IsChecked { get { return isChecked; } set { Set(ref isChecked, value); } }

        /// <summary>
        /// 作答用时（秒）
        /// </summary>
        public string Duration { get { return duration; } set { Set(ref duration, value); } }

        /// <summary>
        /// 作答用时的显示文字
        /// </summary>
        public string ShowDuration { get { return showDuration; } set { Set(ref showDuration, value); } }

        /// <summary>
        /// 卡片上显示的状态文字；设置Statu_type时改为该状态的文字
        /// </summary>
        public string Status { get { return status; } set { Set(ref status, value); } }

        public PENSTATU_TYPE Statu_type
        {
            get { return statu_type; }
            set
            {
                Set(ref statu_type, value);
                Status = StatusText(value);
            }
        }

        public static string StatusText(PENSTATU_TYPE type)
        {
            switch (type)
            {
                case PENSTATU_TYPE.UnSubmit: return "未提交";
                case PENSTATU_TYPE.Submited: return "已提交";
                case PENSTATU_TYPE.Pulling: return "收取中";
                case PENSTATU_TYPE.Pulled: return "已收取";
                case PENSTATU_TYPE.Correcting: return "批阅中";
                case PENSTATU_TYPE.Corrected: return "已批阅";
                case PENSTATU_TYPE.NoAnswer: return "未作答";
                case PENSTATU_TYPE.Answered: return "已作答";
                case PENSTATU_TYPE.WaitJudge: return "待评价";
                default: return "已评价";
            }
        }
    }
}
