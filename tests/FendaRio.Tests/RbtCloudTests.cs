/*
 * Drives RbtCloud directly against the stub server. Each reply arrives through
 * resultCallback_tEvt, which the constructor forwards into a blocking queue. Next waits for it and
 * checks its key and a zero code, pairing each call with its reply key: 3 after CreateNote, 9
 * after AppendNote, 14 after recognition, 4 and 5 after cloud note and block creation.
 */
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using Newtonsoft.Json.Linq;
using quarora;
using Xunit;

namespace FendaRio.Tests
{
    /// <summary>quarora's RbtCloud (003) against stubs/Server: every call once, and a wrong secret.</summary>
    [Collection("server")]
    public class RbtCloudTests
    {
        /// <summary>
        /// The event may fire on another thread, and BlockingCollection lets Next wait for it.
        /// </summary>
        private readonly BlockingCollection<Tuple<int, string>> events = new BlockingCollection<Tuple<int, string>>();
        private readonly RbtCloud cloud = new RbtCloud();

        public RbtCloudTests(ServerFixture server)
        {
            RbtCloud.TRAILS_URL = RbtCloud.host_url = server.Url + "/";
            cloud.resultCallback_tEvt += (key, json) => events.Add(Tuple.Create(key, json));
        }

        /// <summary>The data of the next reply, which must come under key and with code 0.</summary>
        private JToken Next(int key)
        {
            Tuple<int, string> e;
            Assert.True(events.TryTake(out e, 10000), "no reply " + key);
            // Key and code are joined, so a failure shows both, for example "3 0".
            Assert.Equal(key + " " + 0, e.Item1 + " " + (int)JObject.Parse(e.Item2)["code"]);
            return JObject.Parse(e.Item2)["data"];
        }

        private static Hf_Pen_Info P(int s, int x, int y, int p)
        {
            // Casts to ushort, so 65535 is the largest coordinate a point can carry.
            return new Hf_Pen_Info { s = (ushort)s, x = (ushort)x, y = (ushort)y, p = (ushort)p };
        }

        [Fact]
        public void SignInThenEveryCall()
        {
            cloud.GetAppKey("teacher01", "cloud-secret-01", 0);
            // A valid sign-in fills source. WrongSecretLeavesNoSource shows it stays null
            // otherwise.
            Assert.Equal("1001", cloud.source);

            cloud.CreateNote(0, (int)eLanguage.lan_zh_CN);
            Assert.Equal(cloud.note_key, (string)Next(3)["note_key"]);

            // Two strokes: pen-down points (0x11) end at the first pen-up point (0x10 or 0x00); a second
            // pen-up point in a row adds nothing. Values above 255 check both bytes.
            cloud.AppendNote(new List<Hf_Pen_Info> { P(0x11, 300, 1000, 512), P(0x11, 301, 1001, 7), P(0x10, 0, 0, 0), P(0x10, 0, 0, 0), P(0x11, 65535, 2, 3), P(0x00, 0, 0, 0) });
            // Waiting for the append reply makes sure the server has stored the strokes before
            // they are read.
            Next(9);
            lock (Server.Cloud.Blocks)
            {
                var strokes = Server.Cloud.Blocks[Server.Cloud.Notes[cloud.note_key][0]].strokes;
                Assert.Equal(2, strokes.Count);
                // Each stored point is x, y and pressure; the pen status is not kept.
                Assert.Equal(new double[] { 300, 1000, 512 }, strokes[0][0]);
                Assert.Equal(new double[] { 301, 1001, 7 }, strokes[0][1]);
                Assert.Equal(new[] { new double[] { 65535, 2, 3 } }, strokes[1]);
            }
            cloud.RecogNote();
            Assert.Equal(2, (int)Next(14)["strokes"]);

            string note = null, block = null, block2 = null, block3 = null;
            // Each Cloud call returns 1 and fills its ref key, which must match the key in the
            // reply.
            Assert.Equal(1, cloud.CloudCreateNote(ref note, ref block));
            Assert.Equal(block, (string)Next(4)["blocks"][0]["block_key"]);
            Assert.Equal(1, cloud.CloudCreateBlock(note, ref block2));
            Assert.Equal(block2, (string)Next(5)["block_key"]);
            Assert.Equal(1, cloud.CloudCreateBlockAutoRecog(note, ref block3, eLanguage.lan_en_US));
            Assert.Equal(block3, (string)Next(5)["block_key"]);

            // One pen-down point before a pen-up point gives the single point RecogBlock reports.
            Assert.Equal(1, cloud.CloudAddTrailsSingle(block2, new List<RecogPoint> { new RecogPoint { bPenStatus = 0x11, bx = 5, by = 6, bPress = 7 }, new RecogPoint { bPenStatus = 0x10 } }));
            Next(7);
            cloud.RecogBlock(block2);
            Assert.Equal(1, (int)Next(14)["points"]);
            cloud.requestStartRecogByBlock(block2, eLanguage.lan_en_US, new List<BlockAreaInfo> { new BlockAreaInfo { key = "a", fW = 10, fH = 5 } });
            Assert.Equal(1, (int)Next(13)["strokes"]);
        }

        [Fact]
        public void WrongSecretLeavesNoSource()
        {
            cloud.GetAppKey("teacher01", "not-the-secret", 0);
            Assert.Null(cloud.source);
        }

        [Fact]
        public void FailuresNeverThrowFromTheClient()
        {
            // The cloud can't be reached and no handler is subscribed: the failure is dropped, not thrown.
            RbtCloud.TRAILS_URL = "http://127.0.0.1:1/";
            try
            {
                new RbtCloud().GetAppKey("teacher01", "cloud-secret-01", 0);
            }
            finally
            {
                // The constructor set host_url to the stub server, so this puts TRAILS_URL back
                // for the next test.
                RbtCloud.TRAILS_URL = RbtCloud.host_url;
            }

            // A handler that throws gets its own failure once under -1; the second throw stays inside.
            RbtCloud throwing = new RbtCloud();
            List<int> keys = new List<int>();
            throwing.resultCallback_tEvt += (key, json) => { keys.Add(key); throw new InvalidOperationException(); };
            // setResultCallBack is private and is invoked by reflection as a reply would invoke
            // it. Its first call of the throwing handler gives 3, the failure call gives -1, and
            // the second throw is swallowed.
            typeof(RbtCloud).GetMethod("setResultCallBack", System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Instance)
                .Invoke(throwing, new object[] { new SetResultCallBackInfo { key = 3, data = "{}" } });
            Assert.Equal(new[] { 3, -1 }, keys);
        }
    }
}
