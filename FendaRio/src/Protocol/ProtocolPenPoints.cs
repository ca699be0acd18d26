/*
 * Posts a pen's point data for one rid and student to /wisepc/index/submitpointdata on a
 * background thread and reports the parsed reply through the caller's callback. The post takes the
 * same App.lockobj lock as the other requests. Status 1 yields data.intend with a NormalError, and
 * other statuses yield a RetPenPoints with intend 0. Failures are logged and passed to the
 * callback.
 */
namespace FendaRio.Protocol
{
    using Newtonsoft.Json;
    using Newtonsoft.Json.Linq;
    using FendaRio.Common;
    using System;
    using System.Windows;

    internal class ProtocolPenPoints : RequestBase
    {
        [JsonProperty(PropertyName="rid")]
        private string _rid;
        [JsonProperty(PropertyName="ans")]
        private string _ans;
        [JsonProperty(PropertyName="stuid")]
        private string _stu_id;

        public string rid
        {
            get
            {
                return this._rid;
            }
            set
            {
                this._rid = value;
            }
        }

        public string ans
        {
            get
            {
                return this._ans;
            }
            set
            {
                this._ans = value;
            }
        }
        public string stuid
        {
            get
            {
                return this._stu_id;
            }
            set
            {
                this._stu_id = value;
            }
        }

        /// <summary>
        /// points is passed by ref but only read; its string becomes the ans value.
        /// </summary>
        public ProtocolPenPoints(string _rid, ref string points, string _stuid)
        {
            this.rid = _rid;
            this.ans = points;
            this.stuid = _stuid;
        }

        /// <summary>
        /// Same flow as the answer submit, but with no network popup. Every WelnetorException is
        /// only logged and passed on.
        /// </summary>
        public void SendAsync(RespondCallbackHandler callback)
        {
            // A null callback means nothing is posted.
            if (callback != null)
            {
                new DelegatePost(delegate {
                    try
                    {
                        string source = "";
                        lock (App.lockobj)
                        {
                            // Holding App.lockobj makes this post wait for any other request using
                            // the same lock, and parsing happens only after the lock is released.
                            source = HttpRequest.PostUrl<ProtocolPenPoints>("/wisepc/index/submitpointdata", this);
                        }
                        JObject jsonObject = JObject.Parse(source);
                        int status = jsonObject.SelectToken("status").Value<int>();
                        int intend = 0;
                        if (status == 1)
                        {
                            JToken intendToken = ((JObject) jsonObject["data"])["intend"];
                            // A missing or non-numeric data.intend throws here and is reported
                            // from the general catch as INNER_ERROR.
                            intend = int.Parse(intendToken.ToString());
                            NormalError normalError = JsonConvert.DeserializeObject<NormalError>(source);
                            callback(status, intend, normalError);
                        }
                        else
                        {
                            RetPenPoints ret = JsonConvert.DeserializeObject<RetPenPoints>(source);
                            callback(status, 0, ret);
                        }
                    }
                    catch (WelnetorException exception)
                    {
                        logHelper.Error(this.GetType(), "", exception);
                        // The exception's Status and Intend become the first two callback
                        // arguments and its message string the third.
                        callback(exception.Status, exception.Intend, exception.Message);
                    }
                    catch (Exception exception)
                    {
                        Console.WriteLine(exception.Message);
                        logHelper.Error(this.GetType(), "", exception);
                        // Parse errors and other unexpected failures hand the exception object
                        // itself to the callback, with ERROR_CANNOT_DECODE_JSON as the intend.
                        callback(ErrorCode.INNER_ERROR, ErrorCode.ERROR_CANNOT_DECODE_JSON, exception);
                    }
                }).BeginInvoke(null, null);
            }
        }
    }


    public class RetPenPoints : ReceiveBase
    {
        /// <summary>
        /// Filled from the reply's msg member, since no JsonProperty renames it.
        /// </summary>
        private Data _msg;

        public Data msg
        {
            get
            {
                return this._msg;
            }
            set
            {
                this._msg = value;
            }
        }
    }
}
