using System.Collections.Generic;

namespace FendaRio.PaperPen
{
    /// <summary>
    /// 笔迹对比中一个学生的信息
    /// </summary>
    public class CompareInfo
    {
        public string uid;
        public string username;
        /// <summary>
        /// 该学生的作答笔点
        /// </summary>
        public List<RobotPoint> rbPoint;
    }
}
