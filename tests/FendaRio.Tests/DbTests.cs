using System;
using System.Data;
using System.IO;
using System.Runtime.InteropServices;
using FendaRio.Common;
using FendaRio.DB;
using FendaRio.DB.model;
using Xunit;

namespace FendaRio.Tests
{
    /// <summary>A test that opens SQLite: its native library ships for Windows and Linux x86-64 only.</summary>
    public sealed class SQLiteFactAttribute : FactAttribute
    {
        public SQLiteFactAttribute()
        {
            if (!RuntimeInformation.IsOSPlatform(OSPlatform.Windows) && !(RuntimeInformation.IsOSPlatform(OSPlatform.Linux) && RuntimeInformation.OSArchitecture == Architecture.X64))
                Skip = "System.Data.SQLite's native SQLite.Interop.dll ships for Windows and Linux x86-64 only";
        }
    }

    public class DbTests
    {
        /// <summary>
        /// The tables App.CheckDatabase makes for a new database hold the lesson state App keeps
        /// (UpdateCourseState, GetCourseState), and the login window's table remembers who signed in.
        /// </summary>
        [SQLiteFact]
        public void LessonStateAndRecentUsersAreKept()
        {
            // The program's data folder is under the user's application data: a fresh one here.
            string home = Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString("N"));
            Environment.SetEnvironmentVariable(RuntimeInformation.IsOSPlatform(OSPlatform.Windows) ? "APPDATA" : "XDG_CONFIG_HOME", home);
            Directory.CreateDirectory(Tool.GetLocalPath());
            try
            {
                DBHelper db = new DBHelper();
                Assert.Null(db.GetDatabase(home + "nodatabase"));
                db.GetDatabase(Tool.GetDBPath());
                db.CreateTable(typeof(classCourseData));
                db.CreateTable(typeof(TeacherOperStatus));

                SQLiteData data = new SQLiteData();
                data.OpenSQLite("");
                data.State_Insert("1001", "11", "k605", 1);
                data.State_Insert("1001", "11", "k605", 2);
                Assert.Equal(2, data.QueryCourseState("1001", "11", "k605"));
                Assert.Equal(0, data.QueryCourseState("1001", "12", "k605"));

                data.CreateTable(StoreType.LOGIN_TYPE);
                data.Name_FillTable("王老师", "teacher01", "", "实验小学", "301");
                data.Name_FillTable("王老师", "teacher01", "header.jpg", "实验小学", "301");
                DataTable users = (DataTable)data.Name_SelectTopTenName();
                data.CloseSQLite();
                Assert.Equal("teacher01 header.jpg", users.Rows[0]["account"] + " " + users.Rows[0]["photoPath"]);
                Assert.Equal(1, users.Rows.Count);
            }
            finally
            {
                File.Delete(Tool.GetDBPath());
                Directory.Delete(Tool.GetLocalPath(), true);
                Environment.SetEnvironmentVariable(RuntimeInformation.IsOSPlatform(OSPlatform.Windows) ? "APPDATA" : "XDG_CONFIG_HOME", null);
            }
        }
    }
}
