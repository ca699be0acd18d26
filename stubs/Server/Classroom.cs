// The classroom API of stubs/Server (/wisepc/..., /wise/..., /comm/...), answering from the
// "classroom" section of data.json and from in-memory state. Each group of routes sits in its own
// partial file and adds itself to the route table from the constructor.
using System;
using System.Collections.Generic;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using WebSocketSharp.Server;

namespace Server
{
    partial class Classroom
    {
        private readonly JObject data;
        private readonly Dictionary<string, Func<Dictionary<string, string>, object>> routes = new Dictionary<string, Func<Dictionary<string, string>, object>>();

        public Classroom(JObject data)
        {
            this.data = (JObject)data["classroom"];
            AddLoginRoutes();
            AddCourseRoutes();
            AddToolRoutes();
            AddPaperPenRoutes();
        }

        /// <summary>A published question: the resource, the class package and class, its state and the answers by student uid.</summary>
        private class Publish
        {
            public string Id, ClassBag, ClassId;
            /// <summary>1 open, 2 collected.</summary>
            public int Status = 1;
            public DateTime Start = DateTime.Now;
            public Dictionary<string, StudentAnswer> Answers = new Dictionary<string, StudentAnswer>();
        }

        /// <summary>One student's answer to a published question.</summary>
        private class StudentAnswer
        {
            public string Score = "0", Duration = "0", PointData = "";
        }

        /// <summary>Published questions by answer id (the id ajpush and practice hand out).</summary>
        private readonly Dictionary<string, Publish> publishes = new Dictionary<string, Publish>();

        partial void AddLoginRoutes();
        partial void AddCourseRoutes();
        partial void AddToolRoutes();
        partial void AddPaperPenRoutes();

        /// <summary>The reply (a string or bytes) to a request of this area, or null when the path is not one of its own.</summary>
        public object Answer(string path, string body, HttpRequestEventArgs e)
        {
            // The client's Send overloads use /wise/..., its SendAsync ones /wisepc/...: both are served.
            if (path.StartsWith("/wise/"))
                path = "/wisepc/" + path.Substring("/wise/".Length);
            Func<Dictionary<string, string>, object> route;
            if (!routes.TryGetValue(path, out route))
                return null;
            Dictionary<string, string> form = Program.Form(body);
            foreach (var pair in Program.Form(e.Request.Url.Query.TrimStart('?')))
                form[pair.Key] = pair.Value;
            // The client URL-encodes the values of its request objects.
            foreach (string key in new List<string>(form.Keys))
                form[key] = System.Net.WebUtility.UrlDecode(form[key]);
            // The URLs of data.json name the server on its default address: they are answered with the one it was reached at.
            lock (routes)
                return JsonConvert.SerializeObject(route(form)).Replace(DataHost, e.Request.Url.GetLeftPart(UriPartial.Authority));
        }

        /// <summary>The server's default address, which data.json's URLs and the QR code's link are written with.</summary>
        private const string DataHost = "http://127.0.0.1:8090";

        /// <summary>A success reply: status 0 and its data.</summary>
        private static object Ok(object data)
        {
            return new { status = 0, data = data };
        }

        /// <summary>An error reply: status 1 with the intend code the client parses.</summary>
        private static object Fail(int intend, string message)
        {
            return new { status = 1, data = new { intend = intend.ToString(), error_msg = message } };
        }

        /// <summary>The account of the request's token, or null when it carries none that is logged in.</summary>
        private JObject Teacher(Dictionary<string, string> form)
        {
            string token;
            if (!form.TryGetValue("token", out token))
                return null;
            foreach (JObject account in data["accounts"])
                if ((string)account["token"] == token)
                    return account;
            return null;
        }
    }
}
