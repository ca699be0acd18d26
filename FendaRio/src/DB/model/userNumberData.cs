/*
 * A row holding one integer under an auto-increment key, with a nullable time column left out of
 * inserts.
 */
using SqlSugar;
using System;

namespace FendaRio.DB.model
{
    class userNumberData : AbstractTable
    {
        [SugarColumn(IsPrimaryKey = true, IsIdentity = true)]
        public int number { get; set; }
        public int numbers { get; set; }
        [SugarColumn(IsOnlyIgnoreInsert = true, IsNullable = true)]
        public DateTime time { get; set; }
    }
}
