/*
 * Plain data holder for the course in progress: class, class bag and pack type values plus a
 * flag-reward switch, with no logic.
 */
namespace FendaRio.ViewModel
{
    /// <summary>
    /// 当前上课的课程
    /// </summary>
    public class CourseViewModel
    {
        public string ClassID { get; set; }
        public string ClassBagid { get; set; }
        /// <summary>
        /// "0"平板课程，"1"纸笔课程
        /// </summary>
        public string PackType { get; set; }
        public string StatusID { get; set; }
        public string ExtID { get; set; }
        public bool IsExistFlagReward { get; set; }
    }
}
