// Course routes of the classroom API: classes, lesson packages, beginning and ending class,
// publishing and collecting questions with their results, and the update check.
using System;
using System.Collections.Generic;
using System.Linq;
using Newtonsoft.Json.Linq;

namespace Server
{
    partial class Classroom
    {
        private const int PackagesPerPage = 6;

        /// <summary>Classes begun: class package id (bag and class) to the class id, the bag id and when it began.</summary>
        private readonly Dictionary<string, Tuple<string, string, DateTime>> begun = new Dictionary<string, Tuple<string, string, DateTime>>();

        private JObject Class(string classId)
        {
            return data["classes"].Cast<JObject>().FirstOrDefault(c => (string)c["id"] == classId);
        }

        private JObject Package(string bagId)
        {
            return data["packages"].Cast<JObject>().FirstOrDefault(p => (string)p["id"] == bagId);
        }

        /// <summary>The students of the class that a class package id was begun for.</summary>
        private IEnumerable<JObject> Students(string classBag)
        {
            Tuple<string, string, DateTime> course;
            if (classBag == null || !begun.TryGetValue(classBag, out course))
                return Enumerable.Empty<JObject>();
            return Class(course.Item1)["students"].Cast<JObject>();
        }

        partial void AddCourseRoutes()
        {
            routes["/wisepc/index/classeslist"] = form => Teacher(form) == null ? Fail(10000, "未登录")
                : Ok(data["classes"].Select(c => new { id = c["id"], name = c["name"] }));
            routes["/wisepc/index/teabaglist"] = form =>
            {
                if (Teacher(form) == null)
                    return Fail(10000, "未登录");
                JObject[] all = data["packages"].Cast<JObject>().ToArray();
                int pages = (all.Length + PackagesPerPage - 1) / PackagesPerPage;
                int page = Math.Max(1, int.Parse(form["page"]));
                if (page > pages)
                    return Ok(new { page = new { }, data = new object[0] });
                return Ok(new
                {
                    page = new
                    {
                        prev = Math.Max(1, page - 1).ToString(),
                        showPages = Enumerable.Range(1, pages),
                        next = Math.Min(pages, page + 1).ToString(),
                        url = "/wisepc/index/teabaglist",
                        start = ((page - 1) * PackagesPerPage).ToString(),
                        per = PackagesPerPage.ToString(),
                        totalPage = pages.ToString(),
                        totalRows = all.Length.ToString(),
                        currentPage = page.ToString()
                    },
                    data = all.Skip((page - 1) * PackagesPerPage).Take(PackagesPerPage).Select(p => new
                    {
                        id = p["id"],
                        name = p["name"],
                        teaId = Teacher(form)["uid"],
                        package = p["packtype"],
                        number = ((JArray)p["resources"]).Count.ToString()
                    })
                });
            };
            routes["/wisepc/index/ajbegin"] = form =>
            {
                JObject cls = Class(form["classid"]);
                JObject bag = Package(form["bagid"]);
                if (Teacher(form) == null || cls == null || bag == null)
                    return Fail(30000, "班级或课程包不存在");
                string classBag = form["bagid"] + form["classid"];
                if (!begun.ContainsKey(classBag))
                    begun[classBag] = Tuple.Create(form["classid"], form["bagid"], DateTime.Now);
                return Ok(new
                {
                    list = bag["resources"].Select(r => new
                    {
                        url = r["url"],
                        type = r["type"],
                        name = r["name"],
                        key = r["key"],
                        status = publishes.Values.Where(p => p.ClassBag == classBag && p.Id == (string)r["id"]).Select(p => p.Status.ToString()).DefaultIfEmpty("0").Max(),
                        id = r["id"],
                        img = r["img"]
                    }),
                    index = "0",
                    title = bag["name"],
                    classBag = classBag,
                    classId = form["classid"],
                    lessonStatus = "1",
                    hasStarted = "1",
                    bagId = form["bagid"],
                    filter = new string[0],
                    lockscreen = "0",
                    netControl = netControls.ContainsKey(classBag) ? netControls[classBag] : "0"
                });
            };
            routes["/wisepc/index/ajend"] = form =>
            {
                Tuple<string, string, DateTime> course;
                if (!begun.TryGetValue(form["classbag"], out course) || course.Item1 != form["classid"])
                    return Fail(30000, "课程未开始");
                begun.Remove(form["classbag"]);
                return Ok(new { duration = (int)(DateTime.Now - course.Item3).TotalSeconds });
            };
            // The slide shown on the pads: only for a class that has begun.
            routes["/wisepc/index/ajswitchppt"] = form => begun.Values.Any(c => c.Item1 == form["classid"]) ? Ok(new { msg = "ok" }) : Fail(30000, "课程未开始");
            routes["/wisepc/index/ajpush"] = form =>
            {
                if (!begun.ContainsKey(form["classbagid"]))
                    return Fail(30000, "请先上课");
                // One question at a time: 20010 while another of the class package is still open.
                if (QuestionOpen(form["classbagid"], form["id"]))
                    return Fail(20010, "已有习题正在作答");
                string ansId = (publishes.Count + 7001).ToString();
                Tuple<string, string, DateTime> course = begun[form["classbagid"]];
                publishes[ansId] = new Publish { Id = form["id"], ClassBag = form["classbagid"], ClassId = course.Item1 };
                return Ok(new { msg = ansId });
            };
            routes["/wisepc/index/ajpull"] = form =>
            {
                Publish publish;
                if (!publishes.TryGetValue(form["id"], out publish) || publish.ClassBag != form["classbag"])
                    return Fail(30000, "习题不存在");
                publish.Status = 2;
                return Ok(new { msg = form["id"] });
            };
            routes["/wisepc/index/ajexeres"] = form =>
            {
                Publish publish;
                if (!publishes.TryGetValue(form["id"], out publish))
                    return Fail(30000, "习题不存在");
                JObject[] students = Class(publish.ClassId)["students"].Cast<JObject>().ToArray();
                return Ok(new
                {
                    isvote = "no",
                    type = "0",
                    ispush = "yes",
                    status = publish.Status == 1 ? "doing" : "finish",
                    time = Seconds(publish.Start),
                    nowtime = Seconds(DateTime.Now),
                    classid = publish.ClassId,
                    totaluser = students.Length.ToString(),
                    submitcount = publish.Answers.Count.ToString(),
                    // "1" for every student taking part: the paper-pen view makes a card for each.
                    list = students.Select(s => Result(publish, s, "1", "1"))
                });
            };
            routes["/wisepc/index/exescore"] = form =>
            {
                Publish publish;
                if (!publishes.TryGetValue(form["id"], out publish))
                    return Fail(30000, "习题不存在");
                JObject[] students = Class(publish.ClassId)["students"].Cast<JObject>().ToArray();
                return Ok(new
                {
                    id = form["id"],
                    classid = publish.ClassId,
                    ispush = "yes",
                    status = publish.Status == 1 ? "doing" : "finish",
                    usertotal = students.Length.ToString(),
                    submitcount = publish.Answers.Count.ToString(),
                    quesType = form["quesType"],
                    list = students.Select((s, i) =>
                    {
                        JObject item = JObject.FromObject(Result(publish, s, "0", "1"));
                        item["rid"] = form["id"];
                        item["ansId"] = form["id"];
                        item["index"] = i;
                        return item;
                    })
                });
            };
            // The address of a question's H5 page: the page and the question it is asked for.
            routes["/wisepc/url/getpage"] = form => Ok(new { url = DataHost + "/wisepc/url/page?" + string.Join("&", new[] { "renderpage", "key", "publishid", "userid" }.Where(form.ContainsKey).Select(k => k + "=" + form[k])) });
            routes["/comm/index/checkupdate"] = form => Ok(data["update"]);
        }

        /// <summary>True while a question published to the class package (not a practice) is open, other than the given resource.</summary>
        private bool QuestionOpen(string classBag, string exceptId)
        {
            return publishes.Values.Any(p => p.ClassBag == classBag && p.Status == 1 && p.Id != "" && p.Id != exceptId);
        }

        /// <summary>One student's line in a result list: the status given for submitted or not, with the answer's score and duration.</summary>
        private static object Result(Publish publish, JObject student, string submitted, string notSubmitted)
        {
            StudentAnswer answer;
            bool done = publish.Answers.TryGetValue(student["uid"].ToString(), out answer);
            return new
            {
                status = done ? submitted : notSubmitted,
                nicename = student["username"],
                uid = student["uid"].ToString(),
                score = done ? answer.Score : "0",
                duration = done ? answer.Duration : "0"
            };
        }

        private static string Seconds(DateTime time)
        {
            return ((long)(time.ToUniversalTime() - new DateTime(1970, 1, 1)).TotalSeconds).ToString();
        }
    }
}
