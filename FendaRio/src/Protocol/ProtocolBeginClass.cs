/*
 * Starts a class for a given class id and bag id and carries the server's description of that
 * class back to the caller. SendAsync posts the request on a background thread, branches on the
 * reply's status and passes a NormalError or a RetBeginClass to the callback, while Send posts
 * synchronously and deserializes the reply straight into a RetBeginClass. RetBeginClass nests a
 * DataLevel with the class's index, title, ids, status flags, a filter list and a list of
 * ListLevel entries, each describing one item by url, type, name, key, status, id and image.
 */
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using FendaRio.Common;
using System;
using System.Collections.Generic;

namespace FendaRio.Protocol
{
    class ProtocolBeginClass : RequestBase
    {
        private string _classid;
        private string _bagid;

        public string classid { get => _classid; set => _classid = value; }
        public string bagid { get => _bagid; set => _bagid = value; }

        /// <summary>
        /// Note the argument order: class id first, then bag id.
        /// </summary>
        public ProtocolBeginClass(string _classid, string _bagid)
        {
            this.classid = _classid;
            this.bagid = _bagid;
        }

        public void SendAsync(RespondCallbackHandler callback)
        {
            // A null callback ends the call before anything is posted.
            if (callback == null) return;
            DelegatePost caller = new DelegatePost(delegate ()
            {
                try
                {
                    string result = HttpRequest.PostUrl<ProtocolBeginClass>("/wisepc/index/ajbegin", this);

                    JObject obj = JObject.Parse(result);
                    // The status token is read before any deserialization so the reply can be
                    // typed: 1 selects NormalError, any other value RetBeginClass with intend left
                    // at 0.
                    int status = obj.SelectToken("status").Value<int>();
                    int intend = 0;
                    if (status == 1) //异常提示
                    {
                        IDictionary<string, JToken> dict = (JObject)obj["data"];
                        JToken token = dict["intend"];
                        intend = int.Parse(token.ToString());

                        NormalError data = JsonConvert.DeserializeObject<NormalError>(result);
                        callback(status, intend, data);
                    }
                    else
                    {
                        RetBeginClass data = JsonConvert.DeserializeObject<RetBeginClass>(result);
                        callback(status, intend, data);
                    }
                }
                catch (WelnetorException err)
                {
                    logHelper.Error(this.GetType(), "", err);
                    // A WelnetorException passes its own status and intend, with only its message
                    // string as data.
                    callback(err.Status, err.Intend, err.Message);
                }
                catch (Exception ex)
                {
                    // Any other failure, such as a reply that is not JSON or whose intend is not
                    // numeric, reaches the callback as INNER_ERROR with ERROR_CANNOT_DECODE_JSON
                    // and the exception itself as data.
                    Console.WriteLine(ex.Message);
                    logHelper.Error(this.GetType(), "", ex);
                    callback(ErrorCode.INNER_ERROR, ErrorCode.ERROR_CANNOT_DECODE_JSON, ex);
                }
            });
            caller.BeginInvoke(null, null);
        }

        /// <summary>
        /// Blocks the calling thread, does no status check and catches nothing, so a status-1 reply
        /// is still deserialized as a RetBeginClass and network or JSON errors go to the caller;
        /// its default path is /wise/index/ajbegin, while SendAsync posts to /wisepc/index/ajbegin.
        /// </summary>
        public RetBeginClass Send(string url = "/wise/index/ajbegin")
        {
            string result = HttpRequest.PostUrl<ProtocolBeginClass>(url, this);
            return JsonConvert.DeserializeObject<RetBeginClass>(result);
        }

    }



    public class RetBeginClass : ReceiveBase
    {
        private DataLevel _data;

        public DataLevel data { get => _data; set => _data = value; }

        /// <summary>
        /// Every field here is a string, so values such as hasStarted and lessonStatus are held as
        /// text rather than as numbers or booleans.
        /// </summary>
        public class DataLevel
        {
            private List<ListLevel> _list;

            private string _index;
            private string _title;
            private string _classBag;
            private string _classId;
            private string _lessonStatus;
            private string _hasStarted;
            private string _bagId;
            private string _lockscreen;      //学生锁屏指令字段
            private string _netControl;      //网络控制指令
            private List<string> _filter;

            public List<ListLevel> list { get => _list; set => _list = value; }
            public string index { get => _index; set => _index = value; }
            public string title { get => _title; set => _title = value; }
            public string classBag { get => _classBag; set => _classBag = value; }
            public string classId { get => _classId; set => _classId = value; }
            public string lessonStatus { get => _lessonStatus; set => _lessonStatus = value; }
            public string hasStarted { get => _hasStarted; set => _hasStarted = value; }
            public string bagId { get => _bagId; set => _bagId = value; }
            public List<string> filter { get => _filter; set => _filter = value; }
            public string lockscreen { get => _lockscreen; set => _lockscreen = value; }
            public string netControl { get => _netControl; set => _netControl = value; }

            public class ListLevel
            {
                private string _url;
                private string _type;
                private string _name;
                private string _key;
                private string _status;
                private string _id;
                private string _img;

                public string url { get => _url; set => _url = value; }
                public string type { get => _type; set => _type = value; }
                public string name { get => _name; set => _name = value; }
                public string key { get => _key; set => _key = value; }
                public string status { get => _status; set => _status = value; }
                public string id { get => _id; set => _id = value; }
                public string img { get => _img; set => _img = value; }
            }
        }
    }

}
