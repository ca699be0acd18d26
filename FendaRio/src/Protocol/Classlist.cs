/*
 * Fetches a list of classes from the server on a background thread and hands the outcome to a
 * caller-supplied callback. SendAsync posts the object itself to the classes-list endpoint, reads
 * the numeric status from the JSON reply and deserializes the whole reply as either a NormalError
 * (status 1) or a RetClasslist, whose data holds id and name pairs. Every outcome, thrown
 * exceptions included, reaches the callback as a status, an intend code and a data object.
 */
using System;
using System.Collections.Generic;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using FendaRio.Common;

namespace FendaRio.Protocol
{
    public class Classlist : RequestBase
    {
        public Classlist()
        {

        }
        
        public void SendAsync(RespondCallbackHandler callback)
        {
            // With a null callback nothing is posted at all; otherwise the body runs through the
            // delegate's BeginInvoke, so the callback is raised from that worker, not from the
            // calling thread.
            if (callback == null) return;
            DelegatePost caller = new DelegatePost(delegate ()
            {
                try
                {
                    string result = HttpRequest.PostUrl<Classlist>("/wisepc/index/classeslist", this);

                    JObject obj = JObject.Parse(result);
                    int status = obj.SelectToken("status").Value<int>();
                    int intend = 0;
                    // For a reply {"status":1,"data":{"intend":"3"}} the intend is 3 and the whole
                    // reply becomes a NormalError; any other status keeps intend 0.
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
                        RetClasslist data = JsonConvert.DeserializeObject<RetClasslist>(result);
                        callback(status,intend,data);
                    }
                }
                catch (WelnetorException err)
                {
                    logHelper.Error(this.GetType(), "", err);
                    callback(err.Status, err.Intend, err.Message);
                }
                catch(Exception ex)
                {
                    Console.WriteLine(ex.Message);
                    logHelper.Error(this.GetType(), "", ex);
                    callback(ErrorCode.INNER_ERROR, ErrorCode.ERROR_CANNOT_DECODE_JSON, ex);
                }
            });
            caller.BeginInvoke(null, null);
        }
    }

    public class RetClasslist : ReceiveBase
    {
        private List<ClassInfo> _data;
        public List<ClassInfo> data { get => _data; set => _data = value; }

        public class ClassInfo
        {
            private string _id;
            private string _name;

            public string id { get => _id; set => _id = value; }
            public string name { get => _name; set => _name = value; }
        }
    }
}
