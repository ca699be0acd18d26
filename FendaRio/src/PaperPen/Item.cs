using System;
using System.Collections.Generic;

namespace FendaRio.PaperPen
{
    /// <summary>
    /// 一道纸笔题的作答数据：学生名单、学生卡片和开始时间。按AnsID保存在DrawControlItems.ResultItems，
    /// 同一道题重新打开时沿用。
    /// </summary>
    public class Item
    {
        /// <summary>
        /// 已提交的学生uid
        /// </summary>
        public List<string> submitList = new List<string>();
        /// <summary>
        /// 在线、还未提交的学生uid
        /// </summary>
        public List<string> unsubmitList = new List<string>();
        /// <summary>
        /// 有卡片的全部学生uid
        /// </summary>
        public List<string> allstuList = new List<string>();
        /// <summary>
        /// 开始作答的时间，作答用时从这里算起
        /// </summary>
        public DateTime startTime;
        /// <summary>
        /// 学生卡片的数据，按uid
        /// </summary>
        public Dictionary<string, PaperPenModel> m_stuModel = new Dictionary<string, PaperPenModel>();
        /// <summary>
        /// 学生卡片，按uid
        /// </summary>
        public Dictionary<string, AnswerDrawControl> answerDic = new Dictionary<string, AnswerDrawControl>();
        /// <summary>
        /// 学生卡片，按卡片在列表中的位置（PaperPenModel.Index）
        /// </summary>
        public Dictionary<int, AnswerDrawControl> m_modelControl = new Dictionary<int, AnswerDrawControl>();
        /// <summary>
        /// 0 作答中或已完成，2 收取、批阅中
        /// </summary>
        public int isCorrect = 0;
        /// <summary>
        /// 已取回有笔迹的学生列表
        /// </summary>
        public bool isLoadPointList = false;
    }
}
