// In-class tool routes of the classroom API: the student list with online state and reward flags,
// the online count, flag rewards to one student or to several, network control, and practice questions on the pads.
using System;
using System.Collections.Generic;
using System.Linq;
using Newtonsoft.Json.Linq;

namespace Server
{
    partial class Classroom
    {
        /// <summary>Flags each student holds (uid to count), starting from data.json's awarded and never above maxAward.</summary>
        private readonly Dictionary<string, int> awarded = new Dictionary<string, int>();

        private int Awarded(JObject student)
        {
            int count;
            return awarded.TryGetValue(student["uid"].ToString(), out count) ? count : (int)student["awarded"];
        }

        /// <summary>Network control of each class package begun: "0" on, "1" off; "0" until switched.</summary>
        private readonly Dictionary<string, string> netControls = new Dictionary<string, string>();

        /// <summary>1 when the student's pad is online (data.json's online), else 0.</summary>
        private static int Online(JObject student)
        {
            return (int?)student["online"] ?? 0;
        }

        /// <summary>True when every uid is a student of the class.</summary>
        private bool InClass(string classBag, IEnumerable<string> uids)
        {
            HashSet<string> students = new HashSet<string>(Students(classBag).Select(s => s["uid"].ToString()));
            return uids.All(students.Contains);
        }

        /// <summary>Adds flags to the given students of the class, each capped at the student's maxAward.</summary>
        private void Award(string classBag, IEnumerable<string> uids, int flags)
        {
            HashSet<string> chosen = new HashSet<string>(uids);
            foreach (JObject student in Students(classBag).Where(s => chosen.Contains(s["uid"].ToString())))
                awarded[student["uid"].ToString()] = Math.Min(Awarded(student) + flags, (int)student["maxAward"]);
        }

        partial void AddToolRoutes()
        {
            routes["/wisepc/index/getflaglist"] = form =>
            {
                if (!begun.ContainsKey(form["classbag"]))
                    return Fail(20010, "请先上课");
                JObject[] students = Students(form["classbag"]).ToArray();
                return Ok(new
                {
                    studentList = students.Select(s => new
                    {
                        online = Online(s),
                        uid = (int)s["uid"],
                        username = s["username"],
                        index = s["index"],
                        allindex = s["allindex"],
                        avator = s["avator"],
                        awarded = Awarded(s),
                        maxAward = (int)s["maxAward"],
                        userid = s["userid"]
                    }),
                    online = students.Count(s => Online(s) == 1),
                    total = students.Length
                });
            };
            routes["/wisepc/index/getinclassstatus"] = form =>
            {
                if (!begun.ContainsKey(form["classbag"]))
                    return Fail(20010, "请先上课");
                JObject[] students = Students(form["classbag"]).ToArray();
                return Ok(new { online = students.Count(s => Online(s) == 1).ToString(), total = students.Length.ToString() });
            };
            // stuids: a JSON list of uids; num: the flags each of them gets.
            routes["/wisepc/index/ajflag"] = form =>
            {
                if (!begun.ContainsKey(form["classbag"]))
                    return Fail(20010, "请先上课");
                string[] uids = JArray.Parse(form["stuids"]).Select(u => (string)u).ToArray();
                if (!InClass(form["classbag"], uids))
                    return Fail(30000, "学生不存在");
                Award(form["classbag"], uids, int.Parse(form["num"]));
                return Ok(new { msg = "ok" });
            };
            // stuids: [{"uids":[...],"flags":n}, ...], each group of uids getting its own number of flags.
            routes["/wisepc/index/ajallflag"] = form =>
            {
                if (!begun.ContainsKey(form["classbag"]))
                    return Fail(20010, "请先上课");
                JObject[] groups = JArray.Parse(form["stuids"]).Cast<JObject>().ToArray();
                if (!groups.All(g => InClass(form["classbag"], g["uids"].Select(u => (string)u))))
                    return Fail(30000, "学生不存在");
                foreach (JObject group in groups)
                    Award(form["classbag"], group["uids"].Select(u => (string)u), (int)group["flags"]);
                return Ok(new { msg = "ok" });
            };
            // netControl: "0" turns the students' network on, "1" off; the answer is the state now held.
            routes["/wisepc/index/ajnetcontrol"] = form =>
            {
                if (!begun.ContainsKey(form["classbag"]))
                    return Fail(30000, "请先上课");
                netControls[form["classbag"]] = form["netControl"];
                return Ok(new { netControl = form["netControl"] });
            };
            // A practice question is published like a resource: it gets an answer id, open (Status 1);
            // 20010 while a published question of the class is still open, as ajpush answers.
            routes["/wisepc/index/practice"] = form =>
            {
                if (!begun.ContainsKey(form["classbag"]))
                    return Fail(30000, "请先上课");
                if (QuestionOpen(form["classbag"], null))
                    return Fail(20010, "有习题未收取");
                string ansId = (publishes.Count + 7001).ToString();
                publishes[ansId] = new Publish { Id = "", ClassBag = form["classbag"], ClassId = begun[form["classbag"]].Item1 };
                return Ok(new { msg = ansId });
            };
        }
    }
}
