/*
 * Fetches the school list for one county, either asynchronously through a callback or
 * synchronously as a return value. Both paths post this object with HttpRequest.PostUrl. SendAsync
 * branches on status to choose the payload type. Send parses the reply as RetSchools2 without
 * looking at status.
 */
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using FendaRio.Common;
using FendaRio.Model;
using FendaRio.Model.RequestApi;
using FendaRio.Model.RespondApi;
using System;
using System.Collections.Generic;

namespace FendaRio.Protocol
{
    /// <summary>
    /// Lists the schools of one county; countyId is the only extra form field.
    /// </summary>
    class RequestGetSchool : RequestBase
    {
        private string _countyId;
        public string countyId
        {
            get { return _countyId; }
            set { _countyId = value; }
        }


        /// <summary>
        /// A null countyId is sent empty.
        /// </summary>
        public RequestGetSchool(string _countyId)
        {
            countyId = _countyId;
        }



        // 异步提交请求
        public void SendAsync(RespondCallbackHandler callback)
        {
            // No callback means no request is sent.
            if (callback == null) return;
            // Runs on a thread-pool thread through BeginInvoke, so the callback arrives off the UI
            // thread.
            DelegatePost dlgPost = delegate
            {
                try
                {
                    string json = HttpRequest.PostUrl<RequestGetSchool>("/wisepc/area/scgetschool", this);
                    Newtonsoft.Json.Linq.JObject ajson = Newtonsoft.Json.Linq.JObject.Parse(json);
                    // Value<Int32> throws if status is missing or not a number, and the general
                    // catch then reports it.
                    int status = ajson.SelectToken("status").Value<Int32>();
                    int intend = 0;
                    // Status 1 is handled as an error case with data.intend; any other status is
                    // parsed as a school list.
                    if (status == 1)
                    {
                        IDictionary<string, Newtonsoft.Json.Linq.JToken> jaBody = (Newtonsoft.Json.Linq.JObject)ajson["data"];
                        var data = jaBody["intend"];
                        // For example data.intend "2" gives intend 2 with a NormalError payload; a
                        // non-numeric intend throws into the general catch.
                        intend = int.Parse(data.ToString());
                        NormalError errorData = JsonConvert.DeserializeObject<FendaRio.Model.RespondApi.NormalError>(json);
                        callback(status, intend, errorData);
                    }
                    else
                    {
                        // Every other status leaves intend at 0 and passes the whole reply as
                        // RetSchools2.
                        RetSchools2 NormalJson = JsonConvert.DeserializeObject<RetSchools2>(json);
                        callback(status, intend, NormalJson);
                    }
                }
                catch (WelnetorException err)
                {
                    logHelper.Error(this.GetType(), "", err);
                    // A WelnetorException keeps its own status and intend, with only the message
                    // text as payload.
                    callback(err.Status, err.Intend, err.Message);
                }
                catch (Exception ex)
                {
                    Console.WriteLine(ex.Message);
                    logHelper.Error(this.GetType(), "", ex);
                    // -4 marks a local failure, usually unparsable JSON.
                    callback(ErrorCode.INNER_ERROR, ErrorCode.ERROR_CANNOT_DECODE_JSON, ex);
                }
            };

            // Returns immediately; the result only comes through the callback.
            dlgPost.BeginInvoke(null, null);
        }

        //同步提交请求
        public RetSchools2 Send(string url = "/wise/area/scgetschool")
        {
            // Blocks until the reply arrives; network and parse errors propagate to the caller,
            // and callers can pass another url.
            string json = HttpRequest.PostUrl<RequestGetSchool>(url, this);
            return JsonConvert.DeserializeObject<RetSchools2>(json);
        }
    }
}
