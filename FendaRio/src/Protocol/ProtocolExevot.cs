/*
 * Requests vote results for a bag id through the shared RequestBase sending path. Only the URL and
 * the response type are set here: OnSucceed turns the response text into RetExevot and passes it
 * to the callback with the status and intend it was given.
 */
using Newtonsoft.Json;

namespace FendaRio.Protocol
{
    /***************************************************
    * 90.5  试题成绩  
    ***************************************************/
    internal class ProtocolExevot : RequestBase
    {
        public string bagid { get; set; }
        public ProtocolExevot(string _bagid)
        {
            this.bagid = _bagid;
        }

        public void SendAsync( RespondCallbackHandler callback)
        {
            this.SendAsyncBase(callback, "/wisepc/index/exevot", this);
        }

        public override void OnSucceed( int status,int nIntend, string strResult, RespondCallbackHandler callback)
        {
            RetExevot retExevot = Newtonsoft.Json.JsonConvert.DeserializeObject<RetExevot>(strResult);
            callback(status, nIntend, retExevot);
        }
    }
}
