/*
 * Table row with an auto-incremented ID that stores an integer state for one combination of
 * teacher, class and course.
 */
using SqlSugar;

namespace FendaRio.DB.model
{
    /// <summary>
    /// 老师、班级、课程包的上课状态
    /// </summary>
    class classCourseData : AbstractTable
    {
        [SugarColumn(IsPrimaryKey = true, IsIdentity = true)]
        public int id { get; set; }
        public string teacherId { get; set; }
        public string classId { get; set; }
        public string courseId { get; set; }
        public int state { get; set; }
    }
}
