/*
 * Holds user details read from the JSON keys uid, uname, realname, tel and logo into private
 * fields, which are exposed through properties. JsonIgnore on uid, tel and logo leaves only the
 * fields bound to those keys. userAccount and realName have no JsonIgnore, so they are also bound
 * under their own names.
 */
namespace FendaRio.Protocol
{
    using Newtonsoft.Json;
    public class RetNameLoginFail_lv2
    {
		[JsonProperty(PropertyName ="uid")]
        private string _uid;
		[JsonProperty(PropertyName ="uname")]
        private string _uname;
		[JsonProperty(PropertyName ="realname")]
        private string _realname;
 		[JsonProperty(PropertyName ="tel")]
        private string _tel;
		[JsonProperty(PropertyName ="logo")]
        private string _logo;
		[JsonIgnore]
		public string uid{
			get{ return _uid; }
			set { _uid = value; }
		}
		public string userAccount{
			get { return _uname; }
			set { _uname = value; }
		}
		public string realName{
			get { return _realname; }
			set { _realname = value; }
		}
		[JsonIgnore]
		public string tel{
			get { return _tel; }
			set { _tel = value; }
		}
		[JsonIgnore]
		public string logo{
			get { return _logo; }
			set { _logo = value; }
		}
    }
}
