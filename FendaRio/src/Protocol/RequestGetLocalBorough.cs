/*
 * Sends a location, given as city and province plus optional coordinates and city code, to the
 * local borough endpoint and parses the reply into RetBorough. GetParamWithClass turns the five
 * properties into form fields named exactly as the properties, so renaming one changes the field
 * that is sent. SendAsync and Send follow the area-list request's pattern with their own paths.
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
    public class RequestGetLocalBorough : RequestBase
    {
        private string _latitude;
        /// <summary>
        /// The property name is the form field name: latitude "22.5" is sent as latitude=22.5.
        /// </summary>
        public string latitude
        {
            get { return _latitude; }
            set { _latitude = value; }
        }

        private string _longitude;
        public string longitude
        {
            get { return _longitude; }
            set { _longitude = value; }
        }

        private string _province;
        public string province
        {
            get { return _province; }
            set { _province = value; }
        }

        private string _city;
        public string city
        {
            get { return _city; }
            set { _city = value; }
        }

        private string _cityCode;
        public string cityCode
        {
            get { return _cityCode; }
            set { _cityCode = value; }
        }


        /// <summary>
        /// Optional values default to "", which is also how GetParamWithClass sends a null.
        /// </summary>
        public RequestGetLocalBorough(string _city, string _province, string _latitude = "", string _longitude = "", string _cityCode = "")
        {
            // The parameters hide the backing fields of the same names, so these lines assign the
            // properties from the parameters.
            city = _city;
            latitude = _latitude;
            longitude = _longitude;
            province = _province;
            cityCode = _cityCode;
        }



        // 异步提交请求
        public void SendAsync(RespondCallbackHandler callback)
        {
            // With no callback, no request is made.
            if (callback == null) return;
            DelegatePost dlgPost = delegate
            {
                try
                {
                    string json = HttpRequest.PostUrl<RequestGetLocalBorough>("/wisepc/area/getlocalborough", this);
                    Newtonsoft.Json.Linq.JObject ajson = Newtonsoft.Json.Linq.JObject.Parse(json);
                    int status = ajson.SelectToken("status").Value<Int32>();
                    int intend = 0;
                    // Status 1 gives a NormalError and the integer data.intend; any other status
                    // is read as a RetBorough with intend 0.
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
                        RetBorough NormalJson = JsonConvert.DeserializeObject<RetBorough>(json);
                        callback(status, intend, NormalJson);
                    }
                }
                catch (WelnetorException err)
                {
                    logHelper.Error(this.GetType(), "", err);
                    // Network failures report the exception's status, intend and message.
                    callback(err.Status, err.Intend, err.Message);
                }
                catch (Exception ex)
                {
                    Console.WriteLine(ex.Message);
                    logHelper.Error(this.GetType(), "", ex);
                    // Parse failures and other errors report INNER_ERROR and
                    // ERROR_CANNOT_DECODE_JSON with the exception object.
                    callback(ErrorCode.INNER_ERROR, ErrorCode.ERROR_CANNOT_DECODE_JSON, ex);
                }
            };

            // Returns at once; the request and the callback run on a worker thread.
            dlgPost.BeginInvoke(null, null);
        }

        //同步提交请求
        public RetBorough Send(string url = "/wise/area/getlocalborough")
        {
            // Synchronous and status-unchecked; network failure throws WelnetorException, and the
            // default path is the /wise one, not /wisepc.
            string json = HttpRequest.PostUrl<RequestGetLocalBorough>(url, this);
            return JsonConvert.DeserializeObject<RetBorough>(json);
        }
    }
}
