/*
 * Posts this object's public properties to the area-list endpoint and parses the JSON reply.
 * SendAsync does so on a background delegate and reports through a callback, while Send runs
 * synchronously.
 */
using FendaRio.Common;
using FendaRio.Model;
using FendaRio.Model.RequestApi;
using FendaRio.Model.RespondApi;
using System;
using System.Collections.Generic;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace FendaRio.Protocol
{
    class RequestGetAreaList : RequestBase
    {
        public RequestGetAreaList()
        {
        }

        // 异步提交请求
        public void SendAsync(RespondCallbackHandler callback)
        {
            // With no callback, nothing is sent at all.
            if (callback == null) return;
            DelegatePost dlgPost = delegate
            {
                try
                {
                    string json = HttpRequest.PostUrl<RequestGetAreaList>("/wisepc/area/getarealist", this);
                    Newtonsoft.Json.Linq.JObject ajson = Newtonsoft.Json.Linq.JObject.Parse(json);
                    int status = ajson.SelectToken("status").Value<Int32>();
                    int intend = 0;
                    // Status 1 is read as an error-shaped reply, in which data.intend must exist
                    // and parse as an integer or the generic catch takes over; any other status is
                    // deserialized as the area list with intend 0.
                    if (status == 1)
                    {
                        IDictionary<string, Newtonsoft.Json.Linq.JToken> jaBody = (Newtonsoft.Json.Linq.JObject)ajson["data"];
                        var data = jaBody["intend"];
                        intend = int.Parse(data.ToString());
                        NormalError errorData = JsonConvert.DeserializeObject<FendaRio.Model.RespondApi.NormalError>(json);
                        callback(status, intend, errorData);
                    }
                    else
                    {
                        RetGetAreaList AreaList = JsonConvert.DeserializeObject<RetGetAreaList>(json);
                        callback(status, intend, AreaList);
                    }
                }
                catch (WelnetorException err)
                {
                    logHelper.Error(this.GetType(), "", err);
                    // Network failures raised by HttpRequest give the callback the exception's own
                    // status, intend and message text.
                    callback(err.Status, err.Intend, err.Message);
                }
                catch (Exception ex)
                {
                    Console.WriteLine(ex.Message);
                    logHelper.Error(this.GetType(), "", ex);
                    // Anything else, such as invalid JSON or a missing status, gives INNER_ERROR
                    // with ERROR_CANNOT_DECODE_JSON and the exception object itself.
                    callback(ErrorCode.INNER_ERROR, ErrorCode.ERROR_CANNOT_DECODE_JSON, ex);
                }
            };

            // BeginInvoke runs the body on a worker thread and returns at once, so the callback
            // runs on that thread, not on the caller's.
            dlgPost.BeginInvoke(null, null);
        }

        //同步提交请求
        public RetGetAreaList Send(string url = "/wise/area/getarealist")
        {
            // The default path differs from the /wisepc path that SendAsync uses; the status is
            // not checked, and a network failure throws WelnetorException to the caller.
            string json = HttpRequest.PostUrl<RequestGetAreaList>(url, this);
            return JsonConvert.DeserializeObject<RetGetAreaList>(json);
        }
    }
}
