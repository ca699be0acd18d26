/*
 * A row holding a user's name, account, photo path and school. The number column is an
 * auto-increment primary key, and time is left out of inserts.
 */
using SqlSugar;
using System;

namespace FendaRio.DB.model
{
    class userNameData : AbstractTable
    {
        [SugarColumn(IsPrimaryKey = true, IsIdentity = true)]
        public int number { get; set; }
        public string name { get; set; }
        public string account { get; set; }
        public string photoPath { get; set; }
        public string school { get; set; }
        public string schoolId { get; set; }
        [SugarColumn(IsOnlyIgnoreInsert = true, IsNullable = true)]
        public DateTime time { get; set; }
    }
}
