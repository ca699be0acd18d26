/*
 * Table row keyed by account that stores one integer state for a teacher account.
 */
using SqlSugar;

namespace FendaRio.DB.model
{
    /// <summary>
    /// 老师账号的操作状态
    /// </summary>
    class TeacherOperStatus : AbstractTable
    {
        [SugarColumn(IsPrimaryKey = true)]
        public string account { get; set; }
        public int state { get; set; }
    }
}
