/*
 * A key/value row whose primary key is a table name and whose value is nullable column text.
 */
using SqlSugar;

namespace FendaRio.DB.model
{
    public class DBVersion : AbstractTable
    {
        [SugarColumn(IsPrimaryKey = true)]
        public string key { get; set; }
        [SugarColumn(IsNullable = true)]
        public string value { get; set; }
    }
}
