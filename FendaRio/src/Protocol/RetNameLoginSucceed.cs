/*
 * Reads a successful login reply whose data object supplies valid_token and uid, each stored in a
 * private field through its JsonProperty name. The data and uid properties are ignored by the
 * serializer, but token is not, so it also binds under its own name.
 */
namespace FendaRio.Protocol
{
    using Newtonsoft.Json;
    public class RetNameLoginSucceed : ReceiveBase
    {
        [JsonProperty(PropertyName = "data")]
        private RetNameLoginSucceed_lv1 _data;
        [JsonIgnore]
        public RetNameLoginSucceed_lv1 data
        {
            get { return _data; }
            set { _data = value; }
        }
    }


    public class RetNameLoginSucceed_lv1
    {
        [JsonProperty(PropertyName = "valid_token")]
        private string _token;
        [JsonProperty(PropertyName = "uid")]
        private string _userid;
        public string token
        {
            get { return _token; }
            set { _token = value; }
        }
        [JsonIgnore]
        public string uid
        {
            get { return _userid; }
            set { _userid = value; }
        }
    }
}
