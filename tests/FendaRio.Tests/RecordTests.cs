/*
 * Drives Record against the stub server shared through the "server" collection, covering sign-in,
 * stroke recognition over the websocket and the strokes copied into the cloud note. Before each
 * test the constructor points Record's static URLs at the fixture. Each test then signs in with
 * initRecord, passing OnRecog, which queues every callback into events for NextResult to wait on.
 * Strokes builds the point batches, and BlockKey reads private fields to find the note block that
 * Server.Cloud.Blocks holds the copies under.
 */
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Reflection;
using System.Threading;
using RecordLibrary;
using Xunit;
using Record = RecordLibrary.Record;

namespace FendaRio.Tests
{
    /// <summary>Record (001) against stubs/Server: sign-in, the recognition websocket and the cloud note copy.</summary>
    [Collection("server")]
    public class RecordTests
    {
        /// <summary>
        /// xUnit builds a new instance for each test, so this queue only ever holds the current
        /// test's callbacks; BlockingCollection lets NextResult wait for callbacks raised on other
        /// threads.
        /// </summary>
        private readonly BlockingCollection<Tuple<eMsgType, RecogType, MyScriptResult>> events = new BlockingCollection<Tuple<eMsgType, RecogType, MyScriptResult>>();

        public RecordTests(ServerFixture server)
        {
            // The URLs are static and shared by every Record, so setting them before each test
            // also restores any that an earlier test pointed at a dead or closing server.
            Record.TRAILS_URL = server.Url + "/";
            Record.CLOUD_URL = server.Url + "/";
            Record.WEBSOCKET_URL = "ws://127.0.0.1:" + server.Port + "/api/v3.0/recognition/ws/";
        }

        private void OnRecog(eMsgType msgType, RecogType recogType, MyScriptResult result)
        {
            events.Add(Tuple.Create(msgType, recogType, result));
        }

        /// <summary>n strokes of three pen-down points (status 17) closed by a pen-up point (16), at x from x0.</summary>
        private static List<RecogPoint> Strokes(int n, int x0)
        {
            List<RecogPoint> points = new List<RecogPoint>();
            // Each stroke is four points at one x with y from 0 to 3, so Strokes(2, 10) gives 8
            // points: four at x 10, then four at x 11, the last of each at status 16.
            for (int s = 0; s < n; s++)
                for (int i = 0; i < 4; i++)
                    points.Add(new RecogPoint { bPenStatus = i < 3 ? 17 : 16, bx = x0 + s, by = i });
            return points;
        }

        /// <summary>The block key of the record's cloud note, which is created on a thread; the copies go to it.</summary>
        private static string BlockKey(Record record)
        {
            object cloud = typeof(Record).GetField("rCloud", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(record);
            FieldInfo blockKey = cloud.GetType().GetField("block_key", BindingFlags.NonPublic | BindingFlags.Instance);
            // block_key is filled on another thread once the note exists; this waits up to 10
            // seconds and fails the test if it is still null.
            Assert.True(SpinWait.SpinUntil(() => blockKey.GetValue(cloud) != null, 10000));
            return (string)blockKey.GetValue(cloud);
        }

        /// <summary>
        /// Drops events of another type or with no result, so earlier unrelated callbacks can't
        /// satisfy the wait; one empty 10-second take throws, while a steady run of other events
        /// can stretch the whole wait.
        /// </summary>
        private MyScriptResult NextResult(eMsgType type)
        {
            Tuple<eMsgType, RecogType, MyScriptResult> e;
            while (events.TryTake(out e, 10000))
                if (e.Item1 == type && e.Item3 != null)
                    return e.Item3;
            throw new TimeoutException("no " + type);
        }

        [Fact]
        public void TextRecognitionCountsTheStrokesOfEachBatch()
        {
            Record record = new Record("teacher01", "cloud-secret-01");
            Assert.True(record.initRecord(OnRecog, eLanguage.en_US));
            try
            {
                // The first stroke's opening point is not recorded, so it is one stroke with two points.
                Assert.True(record.Recog(Strokes(3, 0)));
                // The expected labels equal the strokes sent to the instance so far: 3 here, then
                // 3 + 2 = 5 after the next batch.
                Assert.Equal("3", ((MyScriptResult_Text)NextResult(eMsgType.WS_RECOG)).result.textSegmentResult.candidates[0].label);
                // The next batch continues the same instance.
                Assert.True(record.Recog(Strokes(2, 10)));
                Assert.Equal("5", ((MyScriptResult_Text)NextResult(eMsgType.WS_RECOG)).result.textSegmentResult.candidates[0].label);
            }
            finally { record.Destroy(); }
        }

        [Fact]
        public void MathRecognitionAnswersLatex()
        {
            Record record = new Record("teacher01", "cloud-secret-01");
            Assert.True(record.initRecord(OnRecog, eLanguage.math));
            try
            {
                Assert.True(record.Recog(Strokes(4, 0)));
                var result = ((MyScriptResult_Math)NextResult(eMsgType.WS_RECOG)).result.results[0];
                Assert.Equal("LATEX", result.type);
                Assert.Equal("4", result.value);
            }
            finally { record.Destroy(); }
        }

        [Fact]
        public void CloudNoteGetsEveryChunkOfALongBatch()
        {
            Record record = new Record("teacher01", "cloud-secret-01");
            Assert.True(record.initRecord(OnRecog, eLanguage.en_US));
            try
            {
                string key = BlockKey(record);

                // 8012 points go out as 8000 (2000 strokes) and 12 (3 strokes), each copied to the note.
                Assert.True(record.Recog(Strokes(2000, 0).Concat(Strokes(3, 5000)).ToList()));
                Func<int> count = () => { lock (Server.Cloud.Blocks) return Server.Cloud.Blocks[key].strokes.Count; };
                // The SpinUntil result is ignored; if the 2000 + 3 strokes don't arrive within 10
                // seconds, the Assert.Equal below reports the actual count.
                SpinWait.SpinUntil(() => count() >= 2003, 10000);
                lock (Server.Cloud.Blocks)
                {
                    var strokes = Server.Cloud.Blocks[key].strokes;
                    Assert.Equal(2003, strokes.Count);
                    // Copies are expected as lists of [x, y] pairs holding the three pen-down
                    // points: the first stroke at x 0, and the third stroke of the second chunk at
                    // 5000 + 2 = 5002, whose third point has y 2.
                    Assert.Contains(strokes, s => s[0][0] == 0 && s.Count == 3);
                    Assert.Contains(strokes, s => s[0][0] == 5002 && s[2][1] == 2);
                }
            }
            finally { record.Destroy(); }
        }

        [Fact]
        public void LastStrokeWithoutPenUpIsRecognisedAndCopied()
        {
            Record record = new Record("teacher01", "cloud-secret-01");
            Assert.True(record.initRecord(OnRecog, eLanguage.en_US));
            try
            {
                string key = BlockKey(record);

                // One stroke whose pen is still down at the end of the batch.
                Assert.True(record.Recog(Strokes(1, 0).Take(3).ToList()));
                // Take(3) drops the pen-up point, yet the open stroke is still expected to read as
                // one stroke and to be copied with all three points.
                Assert.Equal("1", ((MyScriptResult_Text)NextResult(eMsgType.WS_RECOG)).result.textSegmentResult.candidates[0].label);
                Func<int> count = () => { lock (Server.Cloud.Blocks) return Server.Cloud.Blocks[key].strokes.Count; };
                SpinWait.SpinUntil(() => count() >= 1, 10000);
                lock (Server.Cloud.Blocks)
                    Assert.Equal(3, Server.Cloud.Blocks[key].strokes.Single().Count);
            }
            finally { record.Destroy(); }
        }

        [Fact]
        public void LongFirstBatchIsRecognisedAsOneInstance()
        {
            Record record = new Record("teacher01", "cloud-secret-01");
            Assert.True(record.initRecord(OnRecog, eLanguage.en_US));
            try
            {
                // 8012 points go out as 8000 and 12; the second chunk continues the first one's instance.
                Assert.True(record.Recog(Strokes(2003, 0)));
                // 2003 strokes make 8012 points; "2003" rather than "3" shows that the 12-point
                // chunk was counted with the 8000-point one.
                Assert.Equal("2003", ((MyScriptResult_Text)NextResult(eMsgType.WS_RECOG)).result.textSegmentResult.candidates[0].label);
            }
            finally { record.Destroy(); }
        }

        [Fact]
        public void ResetFromTextToMathRecognisesMath()
        {
            Record record = new Record("teacher01", "cloud-secret-01");
            Assert.True(record.initRecord(OnRecog, eLanguage.en_US));
            try
            {
                Assert.True(record.Recog(Strokes(2, 0)));
                Assert.Equal("2", ((MyScriptResult_Text)NextResult(eMsgType.WS_RECOG)).result.textSegmentResult.candidates[0].label);
                // After the reset, three strokes read "3" rather than 2 + 3 = 5, so Reset starts a
                // new instance as well as switching the language.
                Assert.True(record.Reset(eLanguage.math));
                Assert.True(record.Recog(Strokes(3, 0)));
                Assert.Equal("3", ((MyScriptResult_Math)NextResult(eMsgType.WS_RECOG)).result.results[0].value);
            }
            finally { record.Destroy(); }
        }

        [Fact]
        public void RecogAfterAFailedConnectConnectsAgain()
        {
            Record record = new Record("teacher01", "cloud-secret-01");
            Assert.True(record.initRecord(OnRecog, eLanguage.en_US));
            try
            {
                string url = Record.WEBSOCKET_URL;
                // The websocket connect to port 1 is expected to fail, and Recog reports that as
                // false rather than throwing.
                Record.WEBSOCKET_URL = "ws://127.0.0.1:1/api/v3.0/recognition/ws/";
                Assert.False(record.Recog(Strokes(1, 0)));
                // The URL is restored before Reset so that the next connect reaches the stub.
                Record.WEBSOCKET_URL = url;
                Assert.True(record.Reset(eLanguage.en_US));
                Assert.True(record.Recog(Strokes(2, 0)));
                Assert.Equal("2", ((MyScriptResult_Text)NextResult(eMsgType.WS_RECOG)).result.textSegmentResult.candidates[0].label);
            }
            finally { record.Destroy(); }
        }

        [Fact]
        public void SignInWhoseConnectionDropsThrowsTheNetworkError()
        {
            // A server that takes the request and closes the connection without an answer.
            TcpListener listener = new TcpListener(IPAddress.Loopback, 0);
            listener.Start();
            try
            {
                // The callback reads the first bytes of the request and then closes the socket
                // without writing a response.
                listener.BeginAcceptTcpClient(r => { TcpClient c = listener.EndAcceptTcpClient(r); c.GetStream().Read(new byte[65536], 0, 65536); c.Close(); }, null);
                Record.TRAILS_URL = "http://127.0.0.1:" + ((IPEndPoint)listener.LocalEndpoint).Port + "/";
                Assert.Throws<WebException>(() => new Record("teacher01", "cloud-secret-01").initRecord(OnRecog, eLanguage.en_US));
            }
            finally { listener.Stop(); }
        }

        [Fact]
        public void CloudNoteRequestsThatFailEndQuietly()
        {
            // A refused request (wrong secret) and no server at all; these run on their own threads,
            // where an exception would end the process.
            new RecordLibrary.RbtCloud("teacher01", "not-the-secret", "1001").requestCreateNote(new RecordLibrary.RbtCloud.CloudCallBack(r => { }));
            // The test has no assertions; it passes as long as neither the refusal above nor these
            // connection failures stop the test run.
            Record.CLOUD_URL = "http://127.0.0.1:1/";
            RecordLibrary.RbtCloud cloud = new RecordLibrary.RbtCloud("teacher01", "cloud-secret-01", "1001");
            cloud.requestCreateNote(new RecordLibrary.RbtCloud.CloudCallBack(r => { }));
            cloud.requestAppendNote(new RecordLibrary.RbtCloud.CloudCallBack(r => { }), Strokes(1, 0));
        }

        [Fact]
        public void TextInputKeepsItsStrokes()
        {
            string json = SerializeHelper.JsonSerializer(new MyScriptInput_TEXT { components = new List<Input_Component> { new Input_Component { type = "stroke" } } });
            Assert.Contains("\"components\"", json);
        }

        [Fact]
        public void SecondInitRecordSignsInAgain()
        {
            Record record = new Record("teacher01", "cloud-secret-01");
            Assert.True(record.initRecord(OnRecog, eLanguage.en_US));
            Assert.True(record.initRecord(OnRecog, eLanguage.math));
        }

        [Fact]
        public void WrongSecretReportsInitFailed()
        {
            Record record = new Record("teacher01", "not-the-secret");
            // A refused sign-in returns false and also reports through the callback; NextResult
            // skips other events to find the WS_INIT one.
            Assert.False(record.initRecord(OnRecog, eLanguage.en_US));
            MyScriptResult result = NextResult(eMsgType.WS_INIT);
            Assert.StartsWith("init failed", result.msg);
        }
    }
}
