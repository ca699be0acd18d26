// Paper-pen routes of the classroom API: a question's preview, a student's answer (pen strokes with
// the note key of the student's cloud note, or a practice answer) and its score, the stored strokes
// and the teacher's stars.
using System.Collections.Generic;
using System.Linq;
using Newtonsoft.Json.Linq;

namespace Server
{
    partial class Classroom
    {
        /// <summary>Strokes uploaded before an answer (submitpointdata): answer id to student uid to point data.</summary>
        private readonly Dictionary<string, Dictionary<string, string>> points = new Dictionary<string, Dictionary<string, string>>();

        /// <summary>The resource of a lesson package with this field value, or null.</summary>
        private JObject Resource(string field, string value)
        {
            return data["packages"].SelectMany(p => p["resources"]).Cast<JObject>()
                .FirstOrDefault(r => !string.IsNullOrEmpty(value) && (string)r[field] == value);
        }

        partial void AddPaperPenRoutes()
        {
            // The question by its key, in the shape its biz calls for.
            routes["/wisepc/index/preview"] = form =>
            {
                JObject r = Resource("key", form["key"]);
                if (r == null)
                    return Fail(30000, "习题不存在");
                string biz = (string)r["biz"] ?? "";
                string answer = (string)r["answer"] ?? "";
                if (biz == "336")
                    return Ok(new { biz = biz, id = r["id"], path = r["url"], timuID = r["id"] });
                if (biz == "1" || biz == "6" || biz == "9")
                    return Ok(new { biz = biz, id = r["id"], path = r["url"], ques = new[] { new { key = answer } } });
                if (biz == "5")
                    return Ok(new { biz = biz, id = r["id"], path = r["url"], ques = new { ask = r["name"], answer = answer } });
                if (biz == "030")
                    return Ok(new { ques_item = new[] { new { id = r["id"] } }, biz = biz, key = r["key"], id = r["id"] });
                return Ok(new
                {
                    question = new { qus_item = new[] { new { id = r["id"], answer = new[] { answer }, items = new object[0] } } },
                    types = (string)r["types"] ?? "",
                    biz = biz,
                    key = r["key"],
                    id = r["id"]
                });
            };
            routes["/wisepc/index/submit"] = form => Submit(form, "ret");
            routes["/wisepc/index/dopractice"] = form => Submit(form, "result");
            routes["/wisepc/index/submitpointdata"] = form =>
            {
                if (!publishes.ContainsKey(form["rid"]))
                    return Fail(30000, "习题不存在");
                if (!points.ContainsKey(form["rid"]))
                    points[form["rid"]] = new Dictionary<string, string>();
                points[form["rid"]][form["stuid"]] = form["ans"];
                return Ok(new { msg = "ok" });
            };
            // The students whose strokes are stored.
            routes["/wisepc/index/getpointdata"] = form =>
            {
                Publish publish;
                if (!publishes.TryGetValue(form["rid"], out publish))
                    return Fail(30000, "习题不存在");
                IEnumerable<string> uids = publish.Answers.Where(a => a.Value.PointData != "").Select(a => a.Key);
                if (points.ContainsKey(form["rid"]))
                    uids = uids.Union(points[form["rid"]].Keys);
                return Ok(uids.Select(uid => new { uid = uid }));
            };
            // A student's answer record (its id is what updatestuscore takes) and strokes; none yet gives "".
            routes["/wisepc/index/stuscore"] = form =>
            {
                Publish publish;
                if (!publishes.TryGetValue(form["id"], out publish))
                    return Fail(30000, "习题不存在");
                StudentAnswer answer;
                string pointData = publish.Answers.TryGetValue(form["userid"], out answer) && answer.PointData != "" ? answer.PointData
                    : points.ContainsKey(form["id"]) && points[form["id"]].ContainsKey(form["userid"]) ? points[form["id"]][form["userid"]] : "";
                return Ok(new { id = form["id"] + "-" + form["userid"], point_data = pointData });
            };
            routes["/wisepc/index/updatestuscore"] = form =>
            {
                string[] record = form["id"].Split('-');
                Publish publish;
                StudentAnswer answer;
                if (record.Length != 2 || !publishes.TryGetValue(record[0], out publish) || !publish.Answers.TryGetValue(record[1], out answer))
                    return Fail(30000, "学生未作答");
                answer.Score = form["score"];
                return Ok(new { msg = "ok" });
            };
        }

        /// <summary>
        /// Stores a student's answer (also after collection, which is what makes the pens submit; pen strokes
        /// come with their cloud note key) and
        /// scores it 100 or 0 against the resource's answer where it has one; the reply names the result
        /// field as the asking route reads it.
        /// </summary>
        private object Submit(Dictionary<string, string> form, string resultName)
        {
            Publish publish;
            if (!publishes.TryGetValue(form["rid"], out publish))
                return Fail(30000, "习题不存在");
            if (string.IsNullOrEmpty(form["stuid"]))
                return Fail(40000, "学生作答参数错误");
            string noteKey;
            form.TryGetValue("note_key", out noteKey);
            JObject r = Resource("id", publish.Id);
            string answer = r == null ? "" : (string)r["answer"] ?? "";
            string score = answer != "" && form["ans"] == answer ? "100" : "0";
            publish.Answers[form["stuid"]] = new StudentAnswer
            {
                Score = score,
                Duration = form["duration"],
                PointData = noteKey != null ? form["ans"] : ""
            };
            return Ok(new JObject
            {
                ["status"] = "1",
                [resultName] = answer == "" ? "" : score == "100" ? "1" : "0",
                ["score"] = score
            });
        }
    }
}
