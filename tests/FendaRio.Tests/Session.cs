using System;
using System.Reflection;
using System.Threading;
using FendaRio.Protocol;
using FendaRio.ViewModel;
using GalaSoft.MvvmLight.Ioc;
using Newtonsoft.Json;

namespace FendaRio.Tests
{
    /// <summary>Points the client's HttpRequest at the test server and signs teacher01 in.</summary>
    public static class Session
    {
        public static void Start(ServerFixture server)
        {
            lock (typeof(Session))
            {
                if (!SimpleIoc.Default.IsRegistered<ZhuGe.Module.ZGCourse>())
                    new ViewModelLocator();
                HttpRequest.Init(server.Url, "1.1", "windows", "test-device");
                RetLogin login = JsonConvert.DeserializeObject<RetLogin>(HttpRequest.PostUrl("/wisepc/login/login", new Login("teacher01", "123456")));
                // What HttpRequest.SetTokenUID does, less its copy into App.publicUserData: App is a
                // WPF Application and can't be loaded under Mono.
                HttpRequest._Token = login.data.token;
                FieldInfo normal = typeof(HttpRequest).GetField("_NormalParam", BindingFlags.NonPublic | BindingFlags.Static);
                normal.SetValue(null, normal.GetValue(null) + "&token=" + login.data.token + "&uid=" + login.data.uid);
            }
        }

        /// <summary>Sends a request with a callback and waits for it: status, intend and result.</summary>
        public static Tuple<int, int, object> Reply(Action<RespondCallbackHandler> send)
        {
            Tuple<int, int, object> reply = null;
            using (ManualResetEvent done = new ManualResetEvent(false))
            {
                send((s, i, ret) => { reply = Tuple.Create(s, i, ret); done.Set(); });
                if (!done.WaitOne(10000))
                    throw new TimeoutException("no reply");
            }
            return reply;
        }
    }
}
