/*
 * Wraps one SQLite connection for a local store of recent login names, recent numbers, device
 * mapping rows, per-teacher flags and per-course states. OpenSQLite must run first: it creates the
 * folder and file if needed and opens either the default database or a named file in the local
 * folder. CreateTable then creates the table chosen by StoreType. The other methods read or upsert
 * rows through that same connection until CloseSQLite. Most writers share one pattern: select by
 * key, close the reader, then reuse the same command and its bound parameters for an update or an
 * insert.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Data.SQLite;
using System.IO;

namespace FendaRio.Common
{
    //操作数据库
    class SQLiteData
    {
        /// <summary>
        /// Folder prefix with a trailing backslash, joined to OpenSQLite's tableName argument to
        /// build a file path inside the local folder.
        /// </summary>
        string fileName_prefix = Tool.GetLocalPath() + "\\";
        private string fileName = Tool.GetDBPath();
        private string path = Tool.GetLocalPath();

        /// <summary>
        /// Shared by every query method; it has no connection string until OpenSQLite replaces it,
        /// so commands issued before then cannot run on it.
        /// </summary>
        private SQLiteConnection sqlData = new SQLiteConnection();
        /// <summary>
        /// tableName is used as a file name, not a table: an empty value opens the default database
        /// path, while a value such as "map.db" opens the local folder plus \map.db. A missing file
        /// is created first with CreateFile, so the call ends with an open connection unless a file
        /// or folder operation throws.
        /// </summary>
        public void OpenSQLite(string tableName = "")
        {
            if (!Directory.Exists(path))
            {
                Directory.CreateDirectory(path);
            }

            string file = fileName;
            if (tableName.Length > 0)
            {
                file = fileName_prefix + tableName;
            }

            if (File.Exists(file))
            {
                if (tableName.Length == 0)
                {
                    sqlData = new SQLiteConnection("Data Source=" + fileName);
                    sqlData.Open();
                }
                else
                {
                    sqlData = new SQLiteConnection("Data Source=" + this.fileName_prefix + tableName);
                    sqlData.Open();
                }
            }
            else
            {
                if (tableName.Length == 0)
                {
                    System.Data.SQLite.SQLiteConnection.CreateFile(fileName);
                    sqlData = new SQLiteConnection("Data Source=" + fileName);
                    sqlData.Open();
                }
                else
                {
                    System.Data.SQLite.SQLiteConnection.CreateFile(fileName_prefix + tableName);
                    sqlData = new SQLiteConnection("Data Source=" + fileName_prefix + tableName);
                    sqlData.Open();
                }
            }
        }

        /// <summary>
        /// Returns the table's column names in declared order, joined by commas, e.g.
        /// "number,name,account,..." for the login table. A table that does not exist yields no
        /// rows and so an empty string. A null name is treated as empty, and single quotes are
        /// doubled so the name stays inside the quoted literal.
        /// </summary>
        public string GetPrama(string tableName = "Version")
        {
            string cmdText = @" PRAGMA table_info('" + (tableName ?? "").Replace("'", "''") + "')";
            using (SQLiteCommand cmd = new SQLiteCommand(cmdText, sqlData))
            {
                List<string> columnNames = new List<string>();
                SQLiteDataReader reader = cmd.ExecuteReader();
                foreach (IDataRecord record in reader)
                {
                    // Column 1 of each table_info row is the column name; column 0 is its
                    // position.
                    string name = record.GetValue(1).ToString();
                    columnNames.Add(name);
                }
                return String.Join(",", columnNames.ToArray());
            }
           
        }

        public int GetDBVersion()
        {
            string cmdText = "PRAGMA user_version";
            using (SQLiteCommand cmd = new SQLiteCommand(cmdText, sqlData))
            {
                SQLiteDataReader reader = cmd.ExecuteReader();
                foreach (IDataRecord record in reader)
                {
                    return Convert.ToInt32(record.GetValue(0));
                }
                return 0;

            }
        }

        public void SetDBVersion(int nVersion)
        {
            string cmdText = "PRAGMA user_version = " + nVersion.ToString();
            using (SQLiteCommand cmd = new SQLiteCommand(cmdText,sqlData))
            {
                SQLiteDataReader reader = cmd.ExecuteReader();

            }
        }


        public void CloseSQLite()
        {
            sqlData.Close();
        }

        //创建表  
        public const int CREATE_NUMBER_TABLE = 0;
        public const int CREATE_NAME_TABLE = 1;
        /// <summary>
        /// Each StoreType maps to one CREATE TABLE IF NOT EXISTS statement, so repeating the call
        /// on an existing table does nothing. Any type not listed falls to the else branch and
        /// creates userNumberData. Failures are logged and not rethrown, so callers carry on with
        /// whatever tables exist.
        /// </summary>
        public void CreateTable(StoreType choose)
        {
            string cmd = null;
            if (choose == StoreType.LOGIN_TYPE)
            {
                cmd = "create table  if not exists userNameData(number integer primary key autoincrement,name text ,account text,photoPath text,school text,schoolId text,time NOT NULL DEFAULT CURRENT_TIMESTAMP)";
            }
            else if (choose == StoreType.MAPPING_TYPE)
            {
                // Uses the same table name as the login schema, and "if not exists" skips
                // whichever of the two runs second on a file. The mapping methods therefore find
                // their columns only on a file where this branch ran first.
                cmd = "create table  if not exists userNameData(number integer primary key autoincrement,macstr text,uid text,username text,firstletter text,avator text,userid text)";
            }
            else if (choose == StoreType.COURSESTATE_TYPE)
            {
                cmd = "create table  if not exists classCourseData(id integer primary key autoincrement,teacherId text,classId text,courseId text,state integer)";
            }
            else if (choose == StoreType.FIRSTGUIDE_TYPE)
            {
                // account is the primary key, so each teacher has at most one row; state starts at
                // 0 when only the account is inserted.
                cmd = "create table  if not exists TeacherOperStatus(account text primary key , state integer default 0 )";
            }
            else
            {
                cmd = "create table  if not exists userNumberData(number integer primary key autoincrement ,numbers text,time NOT NULL DEFAULT CURRENT_TIMESTAMP)";
            }

            try
            {
                using (SQLiteCommand cmds = new SQLiteCommand(cmd, sqlData))
                {
                    cmds.ExecuteNonQuery();
                }
                Console.WriteLine("...");
            }
            catch (SQLiteException ex)
            {
                logHelper.Info(GetType(), "数据库创建表失败", ex);
            }
        }


        //查询老师操作标志是否存在数据库

        public int TeacherOper_SelectExistAccountTable(string account)
        {
            // Returns 1 when the account already has a row; otherwise it inserts the account with
            // the default state 0 and returns 0. The first call for an account therefore reports 0
            // and every later call reports 1.
            string cmd = null;
            int reNumber = 1;

            SQLiteCommand sql_cmd = new SQLiteCommand();
            sql_cmd.Connection = sqlData;
            cmd = "select * from  TeacherOperStatus where account=@account";
            sql_cmd.CommandText = cmd;
            sql_cmd.Parameters.AddWithValue("@account", account);

            SQLiteDataReader sql_reader = sql_cmd.ExecuteReader();
            if (!sql_reader.Read())
            {
                // The reader is closed before the same command is reused for the insert; the
                // @account parameter stays bound and is used again.
                sql_reader.Close();
                cmd = "insert into TeacherOperStatus(account) values(@account)";
                sql_cmd.CommandText = cmd;
                sql_cmd.ExecuteNonQuery();
                reNumber = 0;
            }
            return reNumber;

        }


        //插入老师操作状态
        public void TeacherOper_Insert(string account, int state)
        {
            // Upsert keyed by account: an existing row gets its state replaced, a missing one is
            // inserted. The insert binds state as text, and the column's integer affinity stores
            // "3" as 3, so both paths store the same value.
            string cmd = null;

            SQLiteCommand sql_cmd = new SQLiteCommand();
            sql_cmd.Connection = sqlData;
            cmd = "select * from  TeacherOperStatus where account=@account";
            sql_cmd.CommandText = cmd;
            sql_cmd.Parameters.AddWithValue("@account", account);

            SQLiteDataReader sql_reader = sql_cmd.ExecuteReader();
            if (sql_reader.Read())//存在则更新数据
            {
                sql_reader.Close();
                cmd = "update TeacherOperStatus set state =@state where account=@account";
                sql_cmd.CommandText = cmd;
                sql_cmd.Parameters.AddWithValue("@state", state);
                sql_cmd.ExecuteNonQuery();
            }
            else
            {
                sql_reader.Close();
                cmd = "insert into TeacherOperStatus(account, state) values(@account,@state)";
                sql_cmd.CommandText = cmd;
                sql_cmd.Parameters.AddWithValue("@state", state.ToString());
                sql_cmd.ExecuteNonQuery();
            }
        }

        /// <summary>
        /// 查询老师操作状态
        /// </summary>
        /// <param name="account"></param>
        /// <returns></returns>
        public int TeacherOper_Select(string account)
        {
            // ExecuteScalar gives null when no row matches, and Convert.ToInt32(null) is 0, so an
            // unknown account reads the same as the default state.
            string cmd = "select state from  TeacherOperStatus where account=@account";
            SQLiteCommand sql_cmd = new SQLiteCommand(cmd, sqlData);
            sql_cmd.Parameters.AddWithValue("@account", account);
            return Convert.ToInt32(sql_cmd.ExecuteScalar());
        }

        //查询最近10个用户名称
        public object Name_SelectTopTenName()
        {
            // Returns a DataTable, typed as object, holding at most the ten rows with the latest
            // time. time holds CURRENT_TIMESTAMP text in YYYY-MM-DD HH:MM:SS form, so descending
            // text order is newest first. Rows stamped in the same second have no defined order
            // among themselves.
            string cmd = null;

            SQLiteCommand sql_cmd = new SQLiteCommand();
            sql_cmd.Connection = sqlData;
            cmd = "select * from userNameData  order by time desc";
            sql_cmd.CommandText = cmd;
            sql_cmd.ExecuteNonQuery();

            cmd = "select  * from userNameData  order by time desc limit 10 ";
            sql_cmd.CommandText = cmd;
            SQLiteDataReader sql_reader = sql_cmd.ExecuteReader();
            DataTable tb = new DataTable();
            tb.Load(sql_reader);

            return tb;
        }

        public object Number_SelectTopTenName()
        {
            // Same query shape over userNumberData: up to ten numbers, most recently used first,
            // since Number_FillTable refreshes time on each reuse.
            string cmd = null;

            SQLiteCommand sql_cmd = new SQLiteCommand();
            sql_cmd.Connection = sqlData;
            cmd = "select * from userNumberData  order by time desc";
            sql_cmd.CommandText = cmd;
            sql_cmd.ExecuteNonQuery();

            cmd = "select  * from userNumberData  order by time desc limit 10 ";
            sql_cmd.CommandText = cmd;
            SQLiteDataReader sql_reader = sql_cmd.ExecuteReader();
            DataTable tb = new DataTable();
            tb.Load(sql_reader);

            return tb;
        }


        //填充表数据,根据用户名自动完成
        //先查询数据是否存在，存在则更新，不存在则插入  
        public void Name_FillTable(string uname,string account,string phPath,string school,string schoolId)
        {
            // Upsert keyed by account. A repeated login refreshes only time and photoPath, leaving
            // name, school and schoolId as first stored; a new account inserts all five values.
            // uname and phPath go through Tool.ToSqlString and are placed inside quoted literals
            // in the SQL text, while account, school and schoolId are bound parameters.
            uname = Tool.ToSqlString(uname);
            phPath = Tool.ToSqlString(phPath);
            string cmd = null;

            try
            {
                SQLiteCommand sql_cmd = new SQLiteCommand();
                sql_cmd.Connection = sqlData;
                cmd = "select * from  userNameData where account=@account";
                sql_cmd.CommandText = cmd;
                sql_cmd.Parameters.AddWithValue("@account", account);

                SQLiteDataReader sql_reader = sql_cmd.ExecuteReader();
                logHelper.Info(GetType(), "exeselect==" + cmd, null);
                if (sql_reader.Read())//存在则更新数据
                {
                    sql_reader.Close();
                    // Refreshing time moves this account to the top of Name_SelectTopTenName.
                    cmd = "update userNameData set time=CURRENT_TIMESTAMP,photoPath='" + phPath + "' where account=@account";
                    sql_cmd.CommandText = cmd;
                    logHelper.Info(GetType(), "exeupdate==" + cmd, null);
                    sql_cmd.ExecuteNonQuery();
                }
                else
                {
                    sql_reader.Close();
                    // @school and @schoolId are added only on this path because the update does
                    // not use them; @account is still bound from the select.
                    cmd = "insert into userNameData(name,account,photoPath,school,schoolId) values('" + uname + "',@account,'" + phPath + "',@school,@schoolId)";
                    sql_cmd.CommandText = cmd;
                    sql_cmd.Parameters.AddWithValue("@school", school);
                    sql_cmd.Parameters.AddWithValue("@schoolId", schoolId);
                    logHelper.Info(GetType(), "exeinsert==" + cmd, null);
                    sql_cmd.ExecuteNonQuery();

                }
                              
            }
            catch (Exception e)
            {
                logHelper.Info(GetType(), "SQL异常==", e);
            }

        }

        //更新机器人映射信息
        public void MappingInfo_FillTable(string macstr, string uid, string username, string index, string avator, string userid)
        {
            // Upsert keyed by uid: an existing row has macstr, username, firstletter, avator and
            // userid all overwritten, otherwise a full row is inserted. The index argument is
            // stored in the firstletter column. username goes through Tool.ToSqlString into a
            // quoted literal; the other values are bound.
            username = Tool.ToSqlString(username);
            string cmd = null;

            SQLiteCommand sql_cmd = new SQLiteCommand();
            sql_cmd.Connection = sqlData;
            cmd = "select * from  userNameData where uid=@uid";
            sql_cmd.CommandText = cmd;
            sql_cmd.Parameters.AddWithValue("@uid", uid);

            SQLiteDataReader sql_reader = sql_cmd.ExecuteReader();
            // Parameters added after the select has run do not affect it; they are bound when the
            // command runs again for the update or the insert.
            sql_cmd.Parameters.AddWithValue("@macstr", macstr);
            sql_cmd.Parameters.AddWithValue("@firstletter", index);
            sql_cmd.Parameters.AddWithValue("@avator", avator);
            sql_cmd.Parameters.AddWithValue("@userid", userid);
            if (sql_reader.Read())//存在则更新数据
            {
                sql_reader.Close();
                cmd = "update userNameData set macstr=@macstr,username='" + username + "',firstletter=@firstletter,avator=@avator,userid=@userid where  uid=@uid";
                sql_cmd.CommandText = cmd;
                sql_cmd.ExecuteNonQuery();
            }
            else
            {
                sql_reader.Close();
                cmd = "insert into userNameData(macstr,uid,username,firstletter,avator,userid) values(@macstr,@uid,'" + username + "',@firstletter,@avator,@userid)";
                sql_cmd.CommandText = cmd;
                sql_cmd.ExecuteNonQuery();
            }
        }

        public void MappData_Dele(string userid)
        {
            // Deletes every row whose userid matches. The delete runs only when the select finds
            // at least one row; otherwise nothing happens.
            string cmd = null;

            SQLiteCommand sql_cmd = new SQLiteCommand();
            sql_cmd.Connection = sqlData;
            cmd = "select * from  userNameData where userid=@userid";
            sql_cmd.CommandText = cmd;
            sql_cmd.Parameters.AddWithValue("@userid", userid);

            SQLiteDataReader sql_reader = sql_cmd.ExecuteReader();
            if (sql_reader.Read())//存在则删除数据
            {
                sql_reader.Close();
                cmd = "delete  from userNameData where userid=@userid";
                sql_cmd.CommandText = cmd;
                sql_cmd.ExecuteNonQuery();
            }
        }





        //填充表数据  
        //先查询数据是否存在，存在则更新，不存在则插入  
        public void Number_FillTable(string unumber)
        {
            // Keeps each number string once: entering "123" twice leaves one row with the later
            // timestamp rather than two rows.
            string cmd = null;

            SQLiteCommand sql_cmd = new SQLiteCommand();
            sql_cmd.Connection = sqlData;
            cmd = "select * from  userNumberData where numbers=@numbers";
            sql_cmd.CommandText = cmd;
            sql_cmd.Parameters.AddWithValue("@numbers", unumber);

            SQLiteDataReader sql_reader = sql_cmd.ExecuteReader();
            if (sql_reader.Read())//存在则更新数据
            {
                sql_reader.Close();
                cmd = "update userNumberData set time=CURRENT_TIMESTAMP where numbers=@numbers";
                sql_cmd.CommandText = cmd;
                sql_cmd.ExecuteNonQuery();
            }
            else
            {
                sql_reader.Close();
                cmd = "insert into userNumberData(numbers) values(@numbers)";
                sql_cmd.CommandText = cmd;
                sql_cmd.ExecuteNonQuery();
            }
        }

        //计算number表中有多少行
        public int Number_CountTable()
        {
            string cmd = "select count(*) from userNumberData";

            SQLiteCommand sql_cmd = new SQLiteCommand(cmd, sqlData);
            return Convert.ToInt32(sql_cmd.ExecuteScalar());
        }

        //根据序号查询表中的数据
        public string Number_SelsctNumbers(int i)
        {
            // The index is written as a quoted literal, but number is an integer primary key, so
            // SQLite's integer affinity turns '7' into 7 and row 7 matches. Returns column 1, the
            // numbers value, of that row, or null when no row has that number.
            string cmd = "select * from  userNumberData where number='" + i + "'";
            SQLiteCommand sql_cmd = new SQLiteCommand(cmd, sqlData);
            SQLiteDataReader sql_reader = sql_cmd.ExecuteReader();
            string number = null;
            while (sql_reader.Read())
            {
                number = sql_reader.GetValue(1).ToString();
            }
            return number;
        }

        //计算userName表中有多少行
        public int Name_CountTable()
        {
            string cmd = "select count(*) from userNameData";

            SQLiteCommand sql_cmd = new SQLiteCommand(cmd, sqlData);
            return Convert.ToInt32(sql_cmd.ExecuteScalar());
        }

        //根据序号查询表中的数据
        public object Name_SelsctNumbers(int i)
        {
            // Returns the still-open reader positioned on the matching row, typed as object, or
            // null when no row has that number; the caller reads columns from it directly.
            string cmd = "select * from  userNameData where number='" + i + "'";
            SQLiteCommand sql_cmd = new SQLiteCommand(cmd, sqlData);
            SQLiteDataReader sql_reader = sql_cmd.ExecuteReader();
            while (sql_reader.Read())
            {
                return sql_reader;
            }
            return null;
        }
        //根据关键值查询数据
        public object FindItemInTable(string key, string value)
        {
            // key is accepted only if it exactly matches, case-sensitively, a column name of
            // userNameData read through GetPrama; a null or unknown key returns null without a
            // query. The key is then quoted as an identifier with inner double quotes doubled, and
            // the value is bound. For example, key "uid" with value "42" runs select * ... where
            // "uid"=@value.
            string[] columns = GetPrama("userNameData").Split(',');
            if (key == null || Array.IndexOf(columns, key) < 0)
            {
                return null;
            }
            string cmd = "select * from  userNameData where \"" + key.Replace("\"", "\"\"") + "\"=@value";
            SQLiteCommand sql_cmd = new SQLiteCommand(cmd, sqlData);
            sql_cmd.Parameters.AddWithValue("@value", value);
            SQLiteDataReader sql_reader = sql_cmd.ExecuteReader();
            // Like Name_SelsctNumbers, returns the open reader on the first matching row, or null
            // when none match.
            while (sql_reader.Read())
            {
                return sql_reader;
            }
            return null;
        }

        //插入课程状态
        public void State_Insert(string teacherId, string classId, string courseId, int state)
        {
            // Upsert keyed by the teacherId, classId and courseId triple: a match has its state
            // replaced, otherwise a new row is inserted.
            string cmd = null;

            SQLiteCommand sql_cmd = new SQLiteCommand();
            sql_cmd.Connection = sqlData;
            cmd = "select * from  classCourseData where teacherId=@teacherId AND classId = @classId AND courseId = @courseId";
            sql_cmd.CommandText = cmd;
            sql_cmd.Parameters.AddWithValue("@teacherId", teacherId);
            sql_cmd.Parameters.AddWithValue("@classId", classId);
            sql_cmd.Parameters.AddWithValue("@courseId", courseId);

            SQLiteDataReader sql_reader = sql_cmd.ExecuteReader();
            // @state is added after the select, which does not use it, so both of the following
            // statements find it bound.
            sql_cmd.Parameters.AddWithValue("@state", state);
            if (sql_reader.Read())//存在则更新数据
            {
                sql_reader.Close();
                cmd = "update classCourseData set state =@state where teacherId=@teacherId AND classId = @classId AND courseId = @courseId";
                sql_cmd.CommandText = cmd;
                sql_cmd.ExecuteNonQuery();
            }
            else
            {
                sql_reader.Close();
                cmd = "insert into classCourseData(teacherId,classId,courseId,state) values(@teacherId,@classId,@courseId,@state)";
                sql_cmd.CommandText = cmd;
                sql_cmd.ExecuteNonQuery();
            }
        }

        /// <summary>
        /// 查询课程状态
        /// </summary>
        /// <param name="teacherId"></param>
        /// <param name="classId"></param>
        /// <param name="courseId"></param>
        /// <returns></returns>
        public int QueryCourseState(string teacherId, string classId, string courseId)
        {
            // An unmatched triple makes ExecuteScalar return null, which Convert.ToInt32 turns
            // into 0.
            string cmd = "select state from  classCourseData where teacherId=@teacherId AND classId = @classId AND courseId = @courseId";
            SQLiteCommand sql_cmd = new SQLiteCommand(cmd, sqlData);
            sql_cmd.Parameters.AddWithValue("@teacherId", teacherId);
            sql_cmd.Parameters.AddWithValue("@classId", classId);
            sql_cmd.Parameters.AddWithValue("@courseId", courseId);
            return Convert.ToInt32(sql_cmd.ExecuteScalar());
        }
    }



}
