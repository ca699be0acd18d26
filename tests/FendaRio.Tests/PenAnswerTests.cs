/*
 * Publish begins a class and pushes a question, returning the answer id from which every
 * answer:student key is built. RegResult packs carrying RobotPoint strokes are enqueued to
 * SendPoint2RegTool and pulled back with Take, and RegObjTool hands out the recognizer note key
 * for each key. The constructor points HttpRequest (through Session.Start) and RbtCloud's static
 * URLs at the shared fixture and sets static cloud credentials, so these tests belong to the
 * server collection. The stub server's Cloud dictionaries are read under the Blocks lock to count
 * the strokes the recognizer appended.
 */
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using FendaRio.Common;
using FendaRio.PaperPen;
using FendaRio.Protocol;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using quarora;
using Xunit;

namespace FendaRio.Tests
{
    /// <summary>
    /// Paper-pen answers (StuAnswerControl's path without its WPF parts) against stubs/Server: strokes
    /// through the recognizer, preview and submit with the note key, point data back, stars, retries.
    /// Protocol classes whose SendAsync names App or StuAnswerControl are posted as their SendAsync posts
    /// them (HttpRequest.PostUrl) and their replies read into the same classes.
    /// </summary>
    [Collection("server")]
    public class PenAnswerTests
    {
        private readonly ServerFixture server;

        public PenAnswerTests(ServerFixture server)
        {
            this.server = server;
            // Called again by AFailedPreviewIsReplayedWithTheSameNoteKey to undo its
            // HttpRequest.Init to an unreachable address.
            Session.Start(server);
            // Both URLs are static and shared with the other server-collection tests, so each
            // instance sets them again.
            RbtCloud.TRAILS_URL = RbtCloud.host_url = server.Url + "/";
            // This is the same account and secret that RbtCloudTests signs in with successfully.
            RegObjTool.UserId = "teacher01";
            RegObjTool.UserSecret = "cloud-secret-01";
        }

        /// <summary>Begins class 11 with package 502 and publishes its choice question 612 (answer "B").</summary>
        private static string Publish()
        {
            HttpRequest.PostUrl("/wisepc/index/ajbegin", new { classid = "11", bagid = "502" });
            // ajbegin is posted before ajpush, and the push reply's data.msg is taken as the
            // answer id.
            return (string)JObject.Parse(HttpRequest.PostUrl("/wisepc/index/ajpush", new { id = "612", path = "k612", classbagid = "50211" }))["data"]["msg"];
        }

        /// <summary>Two strokes from (x, y): pen-down points (0x11), each ended by a pen-up point.</summary>
        private static List<RobotPoint> Strokes(int x, int y)
        {
            // The first stroke ends with 0x10 and the second with 0x00, so each call yields two
            // strokes. StrokesOnNote expecting 2 relies on this.
            return new List<RobotPoint>
            {
                P(0x11, x, y), P(0x11, x + 300, y + 2), P(0x10, 0, 0),
                P(0x11, x, y + 500), P(0x11, x + 1, y + 900), P(0x00, 0, 0)
            };
        }

        private static RobotPoint P(int s, int x, int y)
        {
            // Pressure is fixed at 300, so two Flat strings differ only by status and position.
            return new RobotPoint { bPenStatus = s, bx = x, by = y, bPress = 300 };
        }

        private static string Flat(List<RobotPoint> points)
        {
            // Every field is kept, so "17,100,200,300 ..." compares a whole round trip as one
            // string.
            return string.Join(" ", points.Select(p => p.bPenStatus + "," + p.bx + "," + p.by + "," + p.bPress));
        }

        private static CmdMessagePack Take(ConcurrentQueue<CmdMessagePack> queue)
        {
            CmdMessagePack pack = null;
            // Polls up to 200 times at 50 ms, about ten seconds. A null queue counts as empty and
            // is polled again. On timeout pack stays null and the assert fails.
            for (int i = 0; i < 200 && (queue == null || !queue.TryDequeue(out pack)); i++)
                Thread.Sleep(50);
            Assert.NotNull(pack);
            return pack;
        }

        private static int StrokesOnNote(string noteKey)
        {
            // The fixture's request threads share these dictionaries, and only the note's first
            // block is counted.
            lock (Server.Cloud.Blocks)
                return Server.Cloud.Blocks[Server.Cloud.Notes[noteKey][0]].strokes.Count;
        }

        [Fact]
        public void StrokesGoThroughTheRecognizerAndAreSubmittedWithItsNoteKey()
        {
            string ansId = Publish();
            var written = new Dictionary<string, List<RobotPoint>> { { "2001", Strokes(100, 200) }, { "2002", Strokes(3000, 4000) } };
            foreach (var w in written)
            {
                PenCommonTool.ClearNote(ansId, w.Key, true);
                // Each student's strokes travel as one step, a single List<RobotPoint> in
                // ObjPoints.
                SendPoint2RegTool.Enqueue(ansId, new CmdMessagePack(GetType(), null, "", new RegResult(ansId, w.Key, new List<object> { w.Value })));
            }

            // StuAnswerControl.OnSubmit and DoSubmit, for each student taken from the submit queue.
            var preview = JsonConvert.DeserializeObject<ProtocolPreview.RetPreviewDIY>(HttpRequest.PostUrl("/wisepc/index/preview", new ProtocolPreview("k612")));
            Assert.Equal("1", preview.data.biz);
            // One pack is taken per written student. The student comes from each RegResult, so
            // queue order does not matter.
            for (int n = 0; n < written.Count; n++)
            {
                RegResult r = (RegResult)Take(SendPoint2RegTool.GetRegQueue(ansId)).msg;
                string noteKey = RegObjTool.GetNoteKey(ansId + ":" + r.StuId);
                Assert.NotEqual("", noteKey);
                // Exactly two strokes show that the recognizer appended each student's strokes
                // once.
                Assert.Equal(2, StrokesOnNote(noteKey));
                Assert.NotEqual("", new robot().getTrailsBase64((List<RobotPoint>)r.ObjPoints[0]));
                List<object> steps = r.ObjPoints;
                var su = new ProtocolPenAnsSubmit(ansId, Tool.ConvertRobotPointToSting(ref steps), "12", "js", r.StuId, noteKey);
                var reply = JsonConvert.DeserializeObject<RetPenAnsSubmit>(HttpRequest.PostUrl("/wisepc/index/submit", su));
                Assert.Equal("0", reply.data.score);
            }

            // Cards reload the strokes from the point data; the teacher gives 2001 four stars.
            RetStuscore stu = null;
            // Reverse of insertion order, so the reply left in stu is 2001's, the student who gets
            // the stars.
            foreach (var w in written.Reverse())
            {
                stu = JsonConvert.DeserializeObject<RetStuscore>(HttpRequest.PostUrl("/wisepc/index/stuscore", new ProtocolStuscore(ansId, w.Key)));
                string data = stu.data.point_data;
                List<object> back = Tool.ConvertStringToRobotPoint(ref data);
                // point_data can hold several steps, so only the last decoded step is compared
                // with what was written.
                Assert.Equal(Flat(w.Value), Flat((List<RobotPoint>)back[back.Count - 1]));
            }
            // Stars become 20 points each: 4 stars send "80", which exescore reports for 2001.
            // Session.Reply waits for the two callback values, both expected to be 0.
            var set = Session.Reply(cb => new SetStudentScore(stu.data.id, (4 * 20).ToString()).SendAsync(cb));
            Assert.Equal("0 0", set.Item1 + " " + set.Item2);
            var score = JsonConvert.DeserializeObject<RetExamScore>(HttpRequest.PostUrl("/wisepc/index/exescore", new ProtocolExeScore(ansId, "50211", "choice")));
            Assert.Equal("80", score.data.list.Single(x => x.uid == "2001").score);
        }

        /// <summary>
        /// A preview that fails after the note key was taken and the recognizer freed is queued with its
        /// pack; the retry (ExecuteRequest: RbControlManager.SendRegResult) gets the same note key again
        /// without appending the strokes twice.
        /// </summary>
        [Fact]
        public void AFailedPreviewIsReplayedWithTheSameNoteKey()
        {
            string ansId = Publish();
            string key = ansId + ":2003";
            PenCommonTool.ClearNote(ansId, "2003", false);
            SendPoint2RegTool.Enqueue(ansId, new CmdMessagePack(GetType(), null, "", new RegResult(ansId, "2003", new List<object> { Strokes(10, 20) })));
            // The pack is taken off the queue before the note key is read, as the submit path
            // does.
            CmdMessagePack pack = Take(SendPoint2RegTool.GetRegQueue(ansId));
            string noteKey = RegObjTool.GetNoteKey(key);
            RegObjTool.Work2Free(RegObjTool.GetRegObj(key));

            ProtocolPreview p = new ProtocolPreview("k612");
            // Loopback port 1 refuses connections, so the preview throws. Session.Start below
            // points requests back at the stub server.
            HttpRequest.Init("http://127.0.0.1:1", "1.1", "windows", "test-device");
            Assert.Throws<WelnetorException>(() => HttpRequest.PostUrl("/wisepc/index/preview", p));
            // Stores the failed request with its pack under the answer id in NetErrorOperateDic.
            PaperPenTool.AddRequestList(ansId, p, pack);
            Session.Start(server);

            ContainInfo queued = PaperPenTool.NetErrorOperateDic[ansId].Single();
            // The retry re-sends the RegResult's own MsgPack, which lands on the answer's points
            // queue (PackPointTool) rather than the recognizer queue.
            RbControlManager.CreateInstance().SendRegResult(((RegResult)queued.pack.msg).MsgPack);
            PaperPenTool.ClearRequestList(ansId);
            // Clearing removes the answer's whole entry, not just its requests.
            Assert.False(PaperPenTool.NetErrorOperateDic.ContainsKey(ansId));
            // Feeding the pack back through SendPoint2RegTool must return the very same pack and
            // note key, with the note still at two strokes, so nothing was appended twice.
            SendPoint2RegTool.Enqueue(ansId, Take(PackPointTool.GetPacklistQueue(ansId)));
            Assert.Same(pack, Take(SendPoint2RegTool.GetRegQueue(ansId)));
            Assert.Equal(noteKey, RegObjTool.GetNoteKey(key));
            Assert.Equal(2, StrokesOnNote(noteKey));
        }

        /// <summary>Strokes uploaded before an answer are listed for a resumed session (GetDrawPoint).</summary>
        [Fact]
        public void UploadedPointsAreListedForAResumedSession()
        {
            string ansId = Publish();
            List<object> steps = new List<object> { Strokes(5, 5) };
            string points = Tool.ConvertRobotPointToSting(ref steps);
            // Status 0 is the success the test requires. Points are passed by ref, as
            // ProtocolPenPoints takes them.
            var reply = JsonConvert.DeserializeObject<RetPenPoints>(HttpRequest.PostUrl("/wisepc/index/submitpointdata", new ProtocolPenPoints(ansId, ref points, "2002")));
            Assert.Equal(0, reply.status);
            var list = JsonConvert.DeserializeObject<RetPointInfo>(HttpRequest.PostUrl("/wisepc/index/getpointdata", new ProtocolGetPointData(ansId)));
            Assert.Equal(new[] { "2002" }, list.data.Select(d => d.uid));
        }

        [Fact]
        public void NoPenDownPointsGiveAnEmptyTrail()
        {
            // Only pen-up points means no stroke to encode, so the trail is "" rather than some
            // base64 text.
            Assert.Equal("", new robot().getTrailsBase64(new List<RobotPoint> { P(0x10, 1, 2), P(0x00, 3, 4) }));
        }
    }
}
