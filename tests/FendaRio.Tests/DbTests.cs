using System;
using System.IO;
using System.Linq;
using System.Runtime.InteropServices;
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
        /// <summary>What App.CheckDatabase makes, and the lesson state App keeps in it.</summary>
        [SQLiteFact]
        public void CourseStateAndTeacherTablesAreMadeAndKept()
        {
            Assert.Null(new DBHelper().GetDatabase(Path.GetTempPath() + "nodatabase"));
            DBHelper db = new DBHelper();
            Assert.Null(db.Select<classCourseData>());

            db.GetDatabase(Path.Combine(Path.GetTempPath(), Guid.NewGuid() + ".db"));
            db.CreateTable(typeof(classCourseData));
            db.CreateTable(typeof(TeacherOperStatus));
            // An empty table reads as null, as the callers expect.
            Assert.Null(db.Select<classCourseData>());

            Assert.True(db.Insert(new classCourseData { teacherId = "1001", classId = "11", courseId = "k605", state = 1 }));
            Assert.True(db.Insert(new classCourseData { teacherId = "1001", classId = "11", courseId = "k606", state = 2 }));
            Assert.Equal(new[] { 1, 2 }, db.Select<classCourseData>().Select(c => c.id));

            db.Insert(new TeacherOperStatus { account = "teacher01" });
            Assert.Equal(1, db.Update(new TeacherOperStatus { account = "teacher01", state = 1 }).ExecuteCommand());
            Assert.Equal(1, db.Select<TeacherOperStatus>().Single().state);
        }
    }
}
