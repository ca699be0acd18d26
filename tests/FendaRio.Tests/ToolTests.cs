/*
 * Exercises the classroom tools against the stub server: the student list and online counts, flag
 * rewards, practice publishing and net control, plus RewardTool's grouping and limit checks.
 * Before each test the constructor signs teacher01 in through Session and begins class 12, and the
 * classBag it gets back goes into every later request. StudentList wraps the callback-based list
 * request and checks that it succeeded. The RewardTool test makes no server calls and works only
 * on PaperPenMetaData and the student view models.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using FendaRio.Common;
using FendaRio.Protocol;
using FendaRio.ViewModel;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using Xunit;

namespace FendaRio.Tests
{
    /// <summary>The in-class tools against stubs/Server: the student list, flag rewards, practice on the pads, and RewardTool.</summary>
    [Collection("server")]
    public class ToolTests
    {
        private const string ClassId = "12";
        private readonly string classBag;

        public ToolTests(ServerFixture server)
        {
            Session.Start(server);
            // xUnit builds a new instance for each test, so the class is begun again before every
            // test.
            classBag = new ProtocolBeginClass(ClassId, "501").Send().data.classBag;
        }

        private TransLevel StudentList()
        {
            Tuple<int, int, object> ret = Session.Reply(new ProtocolGetStudentsList(classBag).SendAsync);
            // Status and intend are joined into one string so that a failure shows both.
            Assert.Equal("0 0", ret.Item1 + " " + ret.Item2);
            return ((studentTotalInfo)ret.Item3).data;
        }

        [Fact]
        public void StudentListIsSortedWithOnlineCounts()
        {
            // The expected students come from the data.json next to the test binaries.
            JObject[] students = JObject.Parse(File.ReadAllText(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "data.json")))
                ["classroom"]["classes"].First(c => (string)c["id"] == ClassId)["students"].Cast<JObject>().ToArray();
            TransLevel list = StudentList();
            // The order is ordinal on the allindex string, so "10" sorts before "9"; uids are then
            // compared in that order.
            Assert.Equal(students.OrderBy(s => (string)s["allindex"], StringComparer.Ordinal).Select(s => (int)s["uid"]), list.studentList.Select(s => s.uid));
            // A student with no online field counts as offline, since a null int? never equals 1.
            int online = students.Count(s => (int?)s["online"] == 1);
            Assert.Equal(online + "/" + students.Length, list.online + "/" + list.total);

            Tuple<int, int, object> status = Session.Reply(StudentOnlineFlyweight.GetFlyweight(classBag).SendAsync);
            RetStudentOnline.Data count = ((RetStudentOnline)status.Item3).data;
            Assert.Equal(online + "/" + students.Length, count.online + "/" + count.total);
        }

        /// <summary>A personal and a class reward show in the next list.</summary>
        [Fact]
        public void RewardsShowInTheNextList()
        {
            List<studentInfo> before = StudentList().studentList;
            studentInfo a = before[0], b = before[1];

            Tuple<int, int, object> personal = Session.Reply(new ProtocolRewardFlag(new List<string> { a.uid.ToString() }, classBag, ClassId, "1", "个人奖励", "2").SendAsync);
            Assert.Equal("0 0", personal.Item1 + " " + personal.Item2);
            Dictionary<int, List<string>> flags = new Dictionary<int, List<string>>
            {
                { 1, new List<string> { a.uid.ToString() } },
                { 2, new List<string> { b.uid.ToString() } }
            };
            Tuple<int, int, object> all = Session.Reply(new ProtocolRewardFlagAll(flags, classBag, ClassId, "1", "全班奖励").SendAsync);
            Assert.Equal("0 0", all.Item1 + " " + all.Item2);

            List<studentInfo> after = StudentList().studentList;
            // The expected totals make each flags key the number given: b, under key 2, gains 2,
            // and a gains 1 from key 1 plus 2 from the personal reward.
            Assert.Equal(a.awarded + 3, after.First(s => s.uid == a.uid).awarded);
            Assert.Equal(b.awarded + 2, after.First(s => s.uid == b.uid).awarded);
        }

        [Fact]
        public void RewardToolGroupsByScoreAndRefusesOnlyWhenAllAreAtTheLimit()
        {
            PaperPenMetaData md = new PaperPenMetaData();
            Func<string, StudentItem> item = uid => new StudentItem { scoreInfo = new ExamScoreItem.StudentAnsItem { uid = uid } };
            md.groupStudent[0].Add(item("9001"));
            md.groupStudent[2].Add(item("9002"));
            md.groupStudent[2].Add(item("9003"));
            md.groupStudent[4].Add(item("9004"));
            Dictionary<int, List<string>> flagList = new Dictionary<int, List<string>>();
            RewardTool.GetRewardList(md, ref flagList);
            // From groups 0, 2 and 4, only keys 2 and 6 are expected, with group 2's two uids
            // together under key 2.
            Assert.Equal(new[] { 2, 6 }, flagList.Keys.OrderBy(k => k));
            Assert.Equal(new[] { "9002", "9003" }, flagList[2]);

            foreach (string uid in new[] { "9001", "9002", "9003" })
            {
                StuInfoViewModelMana.GetStuVm(uid).MaxAward = "30";
                StuInfoViewModelMana.GetStuVm(uid).Awarded = uid == "9003" ? "29" : "30";
            }
            // 9003 at 29 of 30 is still under the limit, so the list is not refused even though
            // 9001 and 9002 are at 30.
            Assert.False(RewardTool.IsOverLimit(flagList));
            StuInfoViewModelMana.GetStuVm("9003").Awarded = "30";
            // Once 9003 also reaches 30, every student set above is at the limit and IsOverLimit
            // returns true.
            Assert.True(RewardTool.IsOverLimit(flagList));
        }

        /// <summary>
        /// Posted the way ProtocolTempPractice.SendAsync posts it: SendAsync itself can't run under Mono, as its
        /// body names WindowCourse (a WPF window) for the "PublishFail" message.
        /// </summary>
        [Fact]
        public void PracticePublishesAnAnswerIdForTheClass()
        {
            ProtocolTempPractice practice = new ProtocolTempPractice(classBag, "", "1", "4", PRACTICE_TYPE.MULTICHOICE);
            Assert.Equal("multiselect", practice.type);
            RetProtocolTempPractice ret = JsonConvert.DeserializeObject<RetProtocolTempPractice>(HttpRequest.PostUrl("/wisepc/index/practice", practice));
            Assert.Equal(0, ret.status);

            int status, intend;
            // The msg of a published practice is the answer id that the exam status is looked up
            // by; a fresh practice expects every student in the class and no submissions yet.
            RetExaming exam = (RetExaming)new ProtocolGetExaming(ret.data.msg).Send(out status, out intend);
            Assert.Equal(StudentList().total.ToString(), exam.data.totaluser);
            Assert.Equal("0", exam.data.submitcount);
        }

        /// <summary>TempSubject reads 20010 as a published question still open, which blocks a practice until it is collected.</summary>
        [Fact]
        public void PracticeIsRefusedWhileAQuestionIsOpenAndBeforeClassBegins()
        {
            string pushed = ((RetPushSubject)Session.Reply(new PushSubject("605", "k605", classBag).SendAsync).Item3).data.msg;
            // While the pushed question is open, a practice is refused with intend 20010; after
            // the question is pulled by its msg, the next call returns null and leaves a practice
            // published.
            Assert.Equal("20010", PracticeRefusal(classBag));
            HttpRequest.PostUrl("/wisepc/index/ajpull", new PullSubject(pushed, classBag));
            Assert.Null(PracticeRefusal(classBag));
            // A bag for a class that hasn't begun is refused with 30000.
            Assert.Equal("30000", PracticeRefusal("599" + ClassId));
        }

        /// <summary>The intend a practice is refused with, null when it is published.</summary>
        private static string PracticeRefusal(string bag)
        {
            string json = HttpRequest.PostUrl("/wisepc/index/practice", new ProtocolTempPractice(bag, "", "1", "4", PRACTICE_TYPE.MULTICHOICE));
            // Both outcomes are read as NormalError; a published practice's reply carries no
            // intend, which reads as null.
            return JsonConvert.DeserializeObject<NormalError>(json).Data.intend;
        }

        /// <summary>
        /// What WindowCourse.SwitchNetControl sends: the state is kept for the class and read back by
        /// the next begin; a class that hasn't begun is refused, which SwitchNetControl reports as -1.
        /// </summary>
        [Fact]
        public void NetControlIsKeptForTheClassAndRefusedBeforeClassBegins()
        {
            // The "1" is echoed back, and the next begin of the same class reports it, so the
            // state outlives the begin call.
            Assert.Equal("1", new ProtocolNetControl(classBag, ClassId, "1").Send().data.netControl);
            RetBeginClass again = (RetBeginClass)Session.Reply(new ProtocolBeginClass(ClassId, "501").SendAsync).Item3;
            Assert.Equal("1", again.data.netControl);

            RetNetControl refused = new ProtocolNetControl("599" + ClassId, ClassId, "1").Send();
            Assert.Equal(1, refused.status);
            Assert.Null(refused.data.netControl);
        }
    }
}
