/*
 * Tests that drive the client's request classes against the replacement server that the shared
 * fixture runs, and check the status numbers and parsed replies that come back. xUnit makes a new
 * instance for each test, so the constructor's Session.Start runs before every one. Session.Reply
 * turns a SendAsync call into its callback's values: Item1 and Item2 are compared as status
 * numbers, and Item3 is cast to the reply type. The tests share static client state, such as
 * HttpRequest's address and Properties.Settings, so a test that changes it puts it back in a
 * finally block.
 */
using System.Linq;
using FendaRio.Common;
using FendaRio.Protocol;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using Xunit;

namespace FendaRio.Tests
{
    /// <summary>Signing in, choosing a class and package, beginning, publishing, collecting and ending class, through the client's requests.</summary>
    [Collection("server")]
    public class CourseTests
    {
        /// <summary>
        /// The instance xUnit shares across the "server" collection; tests in one collection do not
        /// run in parallel, which the static state they change relies on.
        /// </summary>
        private readonly ServerFixture server;

        public CourseTests(ServerFixture server)
        {
            this.server = server;
            Session.Start(server);
        }

        [Fact]
        public void WrongPasswordIsRefusedWithItsIntend()
        {
            int status, intend;
            // A refused login comes back as a NormalError. Its Data.intend holds the code as a
            // string, while the out parameters give the same code as numbers.
            NormalError error = new Login("teacher01", "wrong").Send(out status, out intend, "/wisepc/login/login") as NormalError;
            Assert.Equal(1, status);
            Assert.Equal(10009, intend);
            Assert.Equal("10009", error.Data.intend);
        }

        [Fact]
        public void QRLoginWaitsForTheScan()
        {
            RetQRCode code = (RetQRCode)Session.Reply(new ProtocolQRCode().SendAsync).Item3;
            Assert.Equal(code.data.qrtoken, HttpRequest._QRToken);
            var before = Session.Reply(new ProtocolQRToken().SendAsync);
            Assert.Equal("0", ((RetQRToken)before.Item3).data.status);
            Assert.Equal("0", ((RetQRCodeLose)Session.Reply(new ProtocolQRCodeLose().SendAsync).Item3).data.code);

            // Stands in for the phone's scan: fetching the code's url with uid=1001 added flips
            // the token, so the next poll reports status "1" and that uid instead of the "0" seen
            // before.
            new System.Net.WebClient().DownloadString(code.data.url + "&uid=1001");
            RetQRToken after = JsonConvert.DeserializeObject<RetQRToken>(HttpRequest.PostUrl("/wisepc/login/getscanlogintoken", new ProtocolQRToken()));
            Assert.Equal("1", after.data.status);
            Assert.Equal("1001", after.data.uid);
        }

        [Fact]
        public void ProfileClassesAndPagedPackages()
        {
            Assert.Equal("王老师", new UserInfo().Send().data.realName);
            RetClasslist classes = (RetClasslist)Session.Reply(new Classlist().SendAsync).Item3;
            // The server's data holds two classes for this teacher, listed in this order.
            Assert.Equal(new[] { "11", "12" }, classes.data.Select(c => c.id));

            RetPackageList first = (RetPackageList)Session.Reply(new ProtocolGetClassPackageList(1).SendAsync).Item3;
            Assert.Equal("1", first.data.page.totalPage);
            Assert.Equal("1", first.data.data.Single(p => p.id == "502").package);
            // A page past the last is reported as no data.
            var past = Session.Reply(new ProtocolGetClassPackageList(2).SendAsync);
            Assert.Equal(0, past.Item1);
            Assert.Equal(-3, past.Item2);
        }

        [Fact]
        public void UpdateCheckSaysWhetherTheUpdateIsForced()
        {
            // The update check goes through PublicResHttpRequest, which keeps its own address, so
            // it is pointed at the fixture here.
            PublicResHttpRequest.Init(server.Url, "1.0", "windows", "test-device");
            RetCheckUpdate update = (RetCheckUpdate)Session.Reply(new ProtocolCheckUpdate().SendAsync).Item3;
            Assert.Equal("1.3.1", update.data.latestversion);
            Assert.False(update.NeedForceUpdate());
        }

        [Fact]
        public void PublishCollectAndEndClass()
        {
            RetBeginClass begin = (RetBeginClass)Session.Reply(new ProtocolBeginClass("12", "502").SendAsync).Item3;
            // The class bag joins the package id and the class id: "502" + "12" gives "50212".
            Assert.Equal("50212", begin.data.classBag);
            Assert.Equal(new[] { "ans", "choice" }, begin.data.list.Select(r => r.type));

            // The msg of a published question's reply is its answer id, which the next three
            // requests name.
            string ansId = ((RetPushSubject)Session.Reply(new PushSubject("612", "k612", begin.data.classBag).SendAsync).Item3).data.msg;
            // A second question while the first is open is refused with 20010, which the classroom
            // window reports.
            var second = Session.Reply(new PushSubject("611", "k611", begin.data.classBag).SendAsync);
            Assert.Equal(Tuple(1, 20010), Tuple(second.Item1, second.Item2));
            // ProtocolGetExaming, PullSubject and ProtocolExeScore name WPF types in their
            // callbacks, which Mono can't load, so their requests are sent here as they send them.
            RetExaming examing = JsonConvert.DeserializeObject<RetExaming>(HttpRequest.PostUrl("/wisepc/index/ajexeres", new ProtocolGetExaming(ansId)));
            // Two students have not answered yet: totaluser minus submitcount.
            Assert.Equal(2, int.Parse(examing.data.totaluser) - int.Parse(examing.data.submitcount));
            Assert.Equal(0, (int)JObject.Parse(HttpRequest.PostUrl("/wisepc/index/ajpull", new PullSubject(ansId, begin.data.classBag)))["status"]);
            RetExamScore score = JsonConvert.DeserializeObject<RetExamScore>(HttpRequest.PostUrl("/wisepc/index/exescore", new ProtocolExeScore(ansId, begin.data.classBag, "1")));
            Assert.Equal(new[] { "2011", "2012" }, score.data.list.Select(s => s.uid));
            Assert.All(score.data.list, s => Assert.Equal("1", s.status));

            // The first call for this bag and class returns the request to send.
            ProtocolEndClass endClass = EndClassFlyweight.GetFlyweight(begin.data.classBag, "12");
            // The same end-class request again within its interval is not sent at all.
            Assert.Null(EndClassFlyweight.GetFlyweight(begin.data.classBag, "12"));
            var end = Session.Reply(endClass.SendAsync);
            Assert.True(((RetEndClass)end.Item3).data.duration >= 0);
        }

        /// <summary>
        /// Pairs the two numbers so that one Assert.Equal checks both and a failure shows both.
        /// </summary>
        private static System.Tuple<int, int> Tuple(int a, int b)
        {
            return System.Tuple.Create(a, b);
        }

        [Fact]
        public void ResourceDownloadsFromTheObjectStoreWithProgress()
        {
            Properties.Settings.Default.oss = server.Url;
            string path = System.IO.Path.GetTempFileName();
            long transferred = 0, total = -1;
            bool finished = false;
            OSSManager.GetFileFromOSS("res", "sample.txt", path, (sender, args) => { transferred = args.TransferredBytes; total = args.TotalBytes; }, () => finished = true);
            Assert.True(finished);
            // The last progress report has equal transferred and total counts only when the whole
            // file arrived.
            Assert.Equal(total, transferred);
            Assert.Equal(System.IO.File.ReadAllText(System.IO.Path.Combine(System.AppDomain.CurrentDomain.BaseDirectory, "objects/res/sample.txt")), System.IO.File.ReadAllText(path));

            // A failed download leaves no file behind for ListDefaultItem to rename as complete, and still finishes.
            finished = false;
            // There is no objects/res/missing.mp4, so the server answers 404.
            OSSManager.GetFileFromOSS("res", "missing.mp4", path, (sender, args) => { }, () => finished = true);
            Assert.True(finished);
            Assert.False(System.IO.File.Exists(path));
        }

        [Fact]
        public void EndClassStatesGoOnlyWhereTheyMay()
        {
            StateManeger machine = new StateManeger();
            machine.InitState(new Open(null));
            // Open can't jump straight to collecting: the state stays where it was.
            Assert.Equal(STATUS.OPEN, machine.NextState(STATUS.COLLECTING).status);
            Assert.Equal(STATUS.PRECOLLECT, machine.NextState(STATUS.PRECOLLECT).status);
            Assert.Equal(STATUS.COLLECTING, machine.NextState(STATUS.COLLECTING).status);
            // The closed state keeps a link, prev, to the state it left.
            State close = machine.NextState(STATUS.CLOSE);
            Assert.Equal(STATUS.CLOSE, close.status);
            Assert.Equal(STATUS.COLLECTING, close.prev.status);

            // A second run from a fresh Open: ENDING may be reached directly, and CLOSE follows
            // it.
            machine.InitState(new Open(null));
            Assert.Equal(STATUS.ENDING, machine.NextState(STATUS.ENDING).status);
            Assert.Equal(STATUS.CLOSE, machine.NextState(STATUS.CLOSE).status);
        }

        [Fact]
        public void ResourceDownloadsWithAnObjectStoreKeyKeptAsPlainText()
        {
            Properties.Settings.Default.oss = server.Url;
            // Settings are static, so the finally block below resets the key for the tests that
            // follow.
            Properties.Settings.Default.OSSkey = "plain-key-id";
            string path = System.IO.Path.GetTempFileName();
            bool finished = false;
            try
            {
                OSSManager.GetFileFromOSS("res", "sample.txt", path, (sender, args) => { }, () => finished = true);
            }
            finally
            {
                Properties.Settings.Default.OSSkey = "";
            }
            Assert.True(finished);
            Assert.Equal(System.IO.File.ReadAllText(System.IO.Path.Combine(System.AppDomain.CurrentDomain.BaseDirectory, "objects/res/sample.txt")), System.IO.File.ReadAllText(path));
        }

        [Fact]
        public void ASuccessfulLoginReadsIntoItsReply()
        {
            // The same success reply is read two ways, as the whole reply and as its data object
            // alone, and both give uid 1001.
            string reply = HttpRequest.PostUrl("/wisepc/login/login", new Login("teacher01", "123456"));
            Assert.Equal("1001", JsonConvert.DeserializeObject<RetNameLoginSucceed>(reply).data.uid);
            Assert.Equal("1001", JObject.Parse(reply)["data"].ToObject<RetNameLoginFail_lv2>().uid);
        }

        /// <summary>A password holding '+', '&amp;' and '=' reaches the server as typed.</summary>
        [Fact]
        public void APasswordWithFormCharactersSignsIn()
        {
            // The server's Form splits a body on '&' and the first '=', so teacher02 signs in only
            // if the client encodes these characters on the way.
            Login login = new Login("teacher02", "pass+word&1=ok");
            Assert.Equal("1002", JsonConvert.DeserializeObject<RetLogin>(HttpRequest.PostUrl("/wisepc/login/login", login)).data.uid);
            // GetProperties lists each property as name:value:, with the password as typed.
            Assert.Equal("username:teacher02:,password:pass+word&1=ok:,", FendaRio.Protocol.Common.GetProperties(login));
        }

        /// <summary>A network failure reaches the callback of a slide change and of an analysis.</summary>
        [Fact]
        public void SlideChangeAndAnalysisReportANetworkFailure()
        {
            // Nothing listens on loopback port 1, so each request fails at the network and reports
            // -1, -4.
            HttpRequest.Init("http://127.0.0.1:1", "1.1", "windows", "test-device");
            try
            {
                var slide = Session.Reply(cb => new ProtocolChangePPTShowPage("2", "12", "k612").SendAsync(cb));
                Assert.Equal(Tuple(-1, -4), Tuple(slide.Item1, slide.Item2));
                var analysis = Session.Reply(new ProtocolAnalyse("612").SendAsync);
                Assert.Equal(Tuple(-1, -4), Tuple(analysis.Item1, analysis.Item2));
            }
            finally
            {
                // Points the client back at the fixture for the tests that follow.
                Session.Start(server);
            }
        }

        /// <summary>Requests sent at once from two threads each go to their own address.</summary>
        [Fact]
        public void ConcurrentRequestsKeepTheirOwnAddress()
        {
            // Two threads send 50 requests each. The type of data shows which address answered: an
            // object for user info and an array for the class list.
            System.Threading.Tasks.Parallel.For(0, 2, t =>
            {
                for (int n = 0; n < 50; n++)
                {
                    JToken data = JObject.Parse(HttpRequest.PostUrl(t == 0 ? "/wisepc/user/getuserinfo" : "/wisepc/index/classeslist", new { }))["data"];
                    Assert.Equal(t == 0 ? JTokenType.Object : JTokenType.Array, data.Type);
                }
            });
        }

        [Fact]
        public void ASlideChangeRefusedIsReportedOnce()
        {
            var replies = new System.Collections.Concurrent.ConcurrentQueue<object>();
            // The server refuses class "99" with 30000. The callback is wrapped so that every call
            // it gets is counted.
            var refused = Session.Reply(cb => new ProtocolChangePPTShowPage("2", "99", "k612").SendAsync((s, i, ret) => { replies.Enqueue(ret); cb(s, i, ret); }));
            Assert.Equal(Tuple(1, 30000), Tuple(refused.Item1, refused.Item2));
            // Leaves time for a second callback to arrive before the count is checked.
            System.Threading.Thread.Sleep(200);
            Assert.IsType<NormalError>(replies.Single());
        }

        [Fact]
        public void QuestionPagesNameTheirPage()
        {
            JObject result = (JObject)Session.Reply(new Protocol.H5.ProtocolH5GetExam("7001", "2001").SendAsync).Item3;
            // With two arguments the page is the question's result page for the publish id.
            Assert.EndsWith("?renderpage=question-result&publishid=7001", (string)result["data"]["url"]);
            result = (JObject)Session.Reply(new Protocol.H5.ProtocolH5GetExam("k612", "7001", "2001").SendAsync).Item3;
            // With three arguments the page is one student's result, and the user id is added to
            // the url.
            Assert.EndsWith("?renderpage=question-stuResult&publishid=7001&userid=2001", (string)result["data"]["url"]);
        }
    }
}
