using System;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.InteropServices;
using System.Threading;
using FendaRio.Common;
using FendaRio.PaperPen;
using FendaRio.Protocol;
using GalaSoft.MvvmLight.Messaging;
using Newtonsoft.Json;
using quarora;
using Xunit;

namespace FendaRio.Tests
{
    /// <summary>A test that plays pads: their stand-in (stubs/PenPadSDK) is built off Windows only.</summary>
    public sealed class PadFactAttribute : FactAttribute
    {
        public PadFactAttribute()
        {
            if (RuntimeInformation.IsOSPlatform(OSPlatform.Windows))
                Skip = "the pads' stand-in library (stubs/PenPadSDK) is built off Windows only";
        }
    }

    /// <summary>
    /// Pen pads played through the SDK stand-in (stubs/PenPadSDK) reach the program's
    /// RbControlManager through the callbacks it registered. In the server's collection, as a pen
    /// choice's answers go to the server.
    /// </summary>
    [Collection("server")]
    public class PadTests : IDisposable
    {
        [DllImport(SDKInterface.DllName)] private static extern int PlayConnect(string mac);
        [DllImport(SDKInterface.DllName)] private static extern int PlayPoint(string mac, ushort status, ushort x, ushort y, ushort pressure);
        [DllImport(SDKInterface.DllName)] private static extern int PlayKey(string mac, int key);
        [DllImport(SDKInterface.DllName)] private static extern int PlayDisconnect(string mac);
        [DllImport(SDKInterface.DllName)] private static extern IntPtr PlayGetName(string mac);
        [DllImport(SDKInterface.DllName)] private static extern int PlayGetAnswerType();

        private readonly ServerFixture server;
        private readonly RbControlManager manager = RbControlManager.CreateInstance();
        private readonly string ansId = Guid.NewGuid().ToString("N");
        // each test its own pads: the stand-in keeps them for the whole run
        private readonly string mac = Guid.NewGuid().ToString("N").Substring(0, 12);

        public PadTests(ServerFixture server)
        {
            this.server = server;
            // a pad joining mid-answer gets its note on the cloud
            RbtCloud.TRAILS_URL = RbtCloud.host_url = server.Url + "/";
            // the manager is the program's singleton: every test starts with a class not yet paired
            manager.dicMappingRef.Clear();
            manager.dicAlreadyMappingRef.Clear();
            manager.unMappingMacList.Clear();
            manager.alreadyMappingButDisconnectList.Clear();
            manager.studentList = new List<studentInfo>();
            manager.isFirst = manager.IsSelectMap = false;
        }

        public void Dispose()
        {
            manager.EndSubject(ansId);
            Messenger.Default.Unregister(this);
        }

        private static studentInfo Student(int uid, string name)
        {
            return new studentInfo { uid = uid, username = name, userid = "ST" + uid, index = "A", avator = "" };
        }

        private static string Name(string mac)
        {
            return Marshal.PtrToStringAnsi(PlayGetName(mac));
        }

        /// <summary>A pad paired with a student as ConnectGuideView and PaperPenStudentList do it.</summary>
        private void Pair(string uid, string mac)
        {
            manager.dicMappingRef[uid] = new mappingInfo { uid = uid, macStr = mac, username = "王五", userid = "S0" + uid, connectType = CONNECT_TYPE.ONLINE };
            manager.CreateDrawMap(mac, uid);
        }

        /// <summary>What StuAnswerControl.Init sends when a question starts.</summary>
        private void StartQuestion()
        {
            Messenger.Default.Send(new CmdMessagePack(GetType(), typeof(RbControlManager), ansId, false), "CLASSID");
        }

        [PadFact]
        public void FirstPairingGivesPadsToStudentsInOrderAndLeavesSparePadsFree()
        {
            manager.studentList = new List<studentInfo> { Student(101, "张三"), Student(102, "李四"), Student(103, "李四") };
            // as ConnectGuideView.StartMapping(true) leaves the manager while the guide waits for pads
            manager.isFirst = manager.IsSelectMap = true;

            foreach (int i in new[] { 1, 2, 3, 4 })
                Assert.Equal(0, PlayConnect(mac + i));

            Assert.Equal(new[] { mac + 1, mac + 2, mac + 3 }, new[] { "101", "102", "103" }.Select(u => manager.dicMappingRef[u].macStr));
            Assert.All(manager.dicMappingRef.Values, m => Assert.Equal(CONNECT_TYPE.ONLINE, m.connectType));
            Assert.Empty(manager.studentList);
            Assert.Equal(new[] { mac + 4 }, manager.unMappingMacList);
            // two students share a name, so their pads show the student number without its first two characters
            Assert.Equal(new[] { "张三", "102", "103", "" }, new[] { 1, 2, 3, 4 }.Select(i => Name(mac + i)));
        }

        [PadFact]
        public void SavedPadComesBackOnlineAndGoesOfflineWhileAFreePadIsForgotten()
        {
            List<string> joined = new List<string>();
            Messenger.Default.Register<CmdMessagePack>(this, "NOTIFYUPDATELIST", p => joined.Add(p.id));
            StartQuestion();
            // a pair reloaded from <classId>.db while its pad was off (ConnectGuideView.StartMapping(false))
            mappingInfo saved = new mappingInfo { uid = "201", macStr = mac, username = "赵六", userid = "S0201", connectType = CONNECT_TYPE.OFFLINE };
            manager.dicMappingRef["201"] = saved;
            manager.dicAlreadyMappingRef[mac] = saved;
            manager.alreadyMappingButDisconnectList.Add(mac);

            PlayConnect(mac);
            PlayConnect(mac + "f");
            Assert.Equal(CONNECT_TYPE.ONLINE, manager.dicMappingRef["201"].connectType);
            Assert.Equal("赵六", Name(mac));
            Assert.Equal(new[] { mac + "f" }, manager.unMappingMacList);
            Assert.Empty(manager.alreadyMappingButDisconnectList);
            // back in mid-answer: StuAnswerControl lists the student again, so collecting submits them
            Assert.Equal(new[] { "201" }, joined);

            PlayDisconnect(mac);
            PlayDisconnect(mac + "f");
            Assert.Equal(CONNECT_TYPE.OFFLINE, manager.dicMappingRef["201"].connectType);
            Assert.Equal(new[] { mac }, manager.alreadyMappingButDisconnectList);
            Assert.Empty(manager.unMappingMacList);
        }

        [PadFact]
        public void PointsReachTheQuestionsQueueAsTheStudentsRobotPoints()
        {
            PlayConnect(mac);
            PlayConnect(mac + "f");
            Pair("301", mac);
            PlayPoint(mac, 0x11, 10, 10, 10); // before the question starts: dropped
            StartQuestion();

            PlayPoint(mac, 0x11, 1200, 3400, 512);
            PlayPoint(mac, 0x10, 1210, 3410, 0);
            PlayPoint(mac + "f", 0x11, 5, 5, 5); // a pad nobody has

            CmdMessagePack[] packs = PackPointTool.GetPacklistQueue(ansId).ToArray();
            Assert.All(packs, p => Assert.Equal(typeof(RbControlManager), p.FromClass));
            Assert.All(packs, p => Assert.Equal("301", p.id));
            Assert.Equal(new[] { "17 1200 3400 512", "16 1210 3410 0" },
                packs.Select(p => (RobotPoint)p.msg).Select(r => r.bPenStatus + " " + r.bx + " " + r.by + " " + r.bPress));
        }

        [PadFact]
        public void SureKeySubmitsTheStudentsAnswer()
        {
            List<CmdMessagePack> sent = new List<CmdMessagePack>();
            Messenger.Default.Register<CmdMessagePack>(this, "UPDATE_ANSWERTIME", p => sent.Add(p));
            PlayConnect(mac);
            Pair("401", mac);
            StartQuestion();

            PlayKey(mac, (int)keyPressEnum.K_A);
            PlayKey(mac, (int)keyPressEnum.K_SURE);

            Assert.Equal(new[] { "stop " + ansId + ":401" }, sent.Select(p => p.msg + " " + p.id));
        }

        [PadFact]
        public void UnboundPadOrCollectedQuestionRoutesNothing()
        {
            PlayConnect(mac);
            PlayConnect(mac + "2");
            Pair("501", mac);
            Pair("502", mac + "2");
            StartQuestion();
            // PaperPenStudentList.Untying: the student keeps an entry without a pad
            manager.dicMappingRef["501"] = new mappingInfo { uid = "501", connectType = CONNECT_TYPE.UNCONNECT };

            PlayPoint(mac, 0x11, 1, 1, 1);
            // another question's panel closed, and one only viewed (StuAnswerControl): the pads answer on
            manager.EndSubject("other");
            manager.StartAnswer();
            Assert.Equal((int)PRACTICE_TYPE.HANDWRITE, PlayGetAnswerType());
            manager.StopAnswer(ansId);
            manager.StartAnswer();
            Assert.Equal(-1, PlayGetAnswerType());
            PlayPoint(mac + "2", 0x11, 2, 2, 2);

            Assert.Null(PackPointTool.GetPacklistQueue(ansId));
        }
    }
}
