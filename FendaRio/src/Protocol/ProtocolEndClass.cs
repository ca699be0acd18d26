/*
 * Ends a class on the server and reports the outcome through a callback, or returns it directly.
 * SendAsync posts this object, parses the reply and gives the callback a status, an intend code
 * and a payload whose type depends on the status. The scene given to the constructor is used only
 * in the course event raised after a reply whose status is not 1. Send skips all status handling,
 * logging and exception catching.
 */
using System;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace FendaRio.Protocol
{
    /***************************************************
    * 90.2  下课 
    ***************************************************/
    public class ProtocolEndClass : RequestBase
    {
        /// <summary>
        /// Passed only to ZGCourse.EventEndClass; it is Scene.kCourse when the constructor gets no
        /// scene.
        /// </summary>
        private Scene m_scene;

        public string classbag { get; set; }
        public string classid { get; set; }
        public ProtocolEndClass(string _classbag,string _classid, Scene scene=Scene.kCourse)
        {
            this.classbag = _classbag;
            this.classid = _classid;
            this.m_scene = scene;
        }
        public void SendAsync(RespondCallbackHandler callback)
        {
            // With no callback, nothing is posted at all.
            if (null == callback)
                return;

            DelegatePost del = new DelegatePost(() =>
            {
                try
                {
                    // PostUrl receives this whole object, which carries classbag and classid.
                    var proto_str = HttpRequest.PostUrl("/wisepc/index/ajend", this);
                    Newtonsoft.Json.Linq.JObject jsonObj = Newtonsoft.Json.Linq.JObject.Parse(proto_str);
                    // Only the top-level status picks the branch. For status 1, nIntend is read
                    // from data.intend, so a data.intend of 3 reaches the callback as 3, and the
                    // payload is a NormalError. Any other status leaves nIntend at 0 and passes
                    // the full RetEndClass.
                    int status = jsonObj.SelectToken("status").Value<int>();
                    int nIntend = 0;
                    if (1 == status)
                    {
                        Newtonsoft.Json.Linq.JObject dataObjs = (Newtonsoft.Json.Linq.JObject)jsonObj["data"];
                        Newtonsoft.Json.Linq.JToken jsonToken = dataObjs["intend"];
                        nIntend = int.Parse(jsonToken.ToString());
                        NormalError data = JsonConvert.DeserializeObject<NormalError>(proto_str);
                        callback(status, nIntend, data);
                    }
                    else
                    {
                        RetEndClass retEndClass = JsonConvert.DeserializeObject<RetEndClass>(proto_str);
                        callback(status, nIntend, retEndClass);

                        // The duration event is raised only on the non-1 branch, after the
                        // callback, using data.duration from the response when there is one.
                        var crs = GalaSoft.MvvmLight.Ioc.SimpleIoc.Default.GetInstance<ZhuGe.Module.ZGCourse>();
                        if (retEndClass.data != null)
                            crs.EventEndClass( m_scene, ZhuGe.Module.ZGCourse.kStatus.成功, retEndClass.data.duration);
                    }
                }
                catch (WelnetorException exc)
                {
                    // A network failure reopens the end-class prompt's OK button.
                    if (exc.Intend == ErrorCode.ERROR_CANNOT_CONNECT_NETWORK)
                        GalaSoft.MvvmLight.Messaging.Messenger.Default.Send(new FendaRio.Common.CmdMessagePack(GetType(), null, "", exc.Message), "NETWORK_ERROR");
                    FendaRio.Common.logHelper.Error(this.GetType(), "", exc);
                   // For WelnetorException the callback gets the exception's own status and intend
                   // codes plus its message text.
                   callback(exc.Status, exc.Intend, exc.Message);
                }
                catch (Exception exc)
                {
                    Console.WriteLine(exc.Message);
                    FendaRio.Common.logHelper.Error(this.GetType(), "", exc);
                    // Unparsable JSON and any other non-Welnetor failure are reported as
                    // INNER_ERROR with ERROR_CANNOT_DECODE_JSON, and the payload is the exception
                    // object rather than a message string.
                    callback(ErrorCode.INNER_ERROR, ErrorCode.ERROR_CANNOT_DECODE_JSON, exc);
                }
            });

            // BeginInvoke starts the lambda asynchronously with no completion callback, so
            // SendAsync returns at once and the callback runs off the caller's thread.
            del.BeginInvoke(null, null);
        }
        /// <summary>
        /// MVVM调用
        /// </summary>
        /// <param name="url">请求URL</param>
        /// <returns></returns>
        public RetEndClass Send(string url = "/wise/index/ajend")
        {
            // The default path differs from the one SendAsync posts to. The reply is deserialized
            // as RetEndClass whatever its status, and exceptions reach the caller.
            string strResult = HttpRequest.PostUrl(url, this);
            return JsonConvert.DeserializeObject<RetEndClass>(strResult);
        }

    }
}
