/*
 * Requests one page of class packages from the server and maps the JSON reply onto the
 * RetPackageList, Page and Package types. The page number is stored on the request object itself,
 * and that object is passed to HttpRequest.PostUrl. SendAsync does the round trip on a worker
 * thread and reports every outcome it reaches through a (status, intend, payload) callback,
 * catching the exceptions its body raises. Send does the same post synchronously and returns the
 * parsed list, letting exceptions reach the caller. The configured jsetting is used only by the
 * asynchronous path.
 */
using System;
using System.Collections.Generic;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace FendaRio.Protocol
{
    /// <summary>
    /// Request for one page of packages; the same instance is both the posted body and the owner of
    /// the send logic.
    /// </summary>
    class ProtocolGetClassPackageList : RequestBase
    {
        /// <summary>
        /// Holds the page number as decimal text, so new ProtocolGetClassPackageList(3) sets it to
        /// "3"; as a public property it is part of the object handed to PostUrl.
        /// </summary>
        public string page { get; set; }
        /// <summary>
        /// A private field, so Json.NET does not include it among this object's public members; it
        /// is applied only to the RetPackageList deserialization in SendAsync.
        /// </summary>
        JsonSerializerSettings jsetting = new JsonSerializerSettings();
        public ProtocolGetClassPackageList(int _page)
        {
            // With Ignore, incoming JSON values equal to a member's default, which is null for the
            // string and object members here, are not assigned.
            jsetting.DefaultValueHandling = DefaultValueHandling.Ignore;
            page = _page.ToString();
            
        }


        public void SendAsync(RespondCallbackHandler callback)
        {
            // With no callback there is nowhere to report a result, so nothing is posted at all.
            if (callback == null) return;
            DelegatePost del = delegate
            {
                try
                {

                    // The asynchronous path posts to the /wisepc/ route, while Send defaults to
                    // /wise/.
                    string ret = HttpRequest.PostUrl<ProtocolGetClassPackageList>("/wisepc/index/teabaglist", this);

                    // A body that is not valid JSON throws here and ends in the generic catch as
                    // INNER_ERROR.
                    JObject jo = JObject.Parse(ret);

                    int status = (int)jo.SelectToken("status");
                    int intend = 0;
                    // For status 1, data.intend is read as text and parsed, so
                    // {"status":1,"data":{"intend":"5"}} gives callback(1, 5, NormalError built
                    // from the whole body); a non-numeric intend throws FormatException and
                    // becomes INNER_ERROR.
                    if (status == 1)
                    {
                        IDictionary<string, JToken> info = (JObject)jo["data"];
                        JToken tmp = info["intend"];
                        intend = int.Parse(tmp.ToString());

                        NormalError err = Newtonsoft.Json.JsonConvert.DeserializeObject<NormalError>(ret);
                        callback(status, intend, err);
                    }
                    else
                    {
                        IDictionary<string, JToken> info = (JObject)jo["data"];
                        JToken tmp = info["page"];
                        // HasValues is true only when data.page is an object or array with
                        // children; an empty {} or [] or a plain scalar takes the no-data branch.
                        if (tmp.HasValues)
                        {
                            RetPackageList packageList = Newtonsoft.Json.JsonConvert.DeserializeObject<RetPackageList>(ret, jsetting);
                            // intend is still 0 on this path, and the status from the reply is
                            // passed on unchanged.
                            callback(status, intend, packageList);
                        }
                        else
                        {
                            // The intend slot carries ERROR_NO_DATA instead of 0, and the payload
                            // is null, so {"status":0,"data":{"page":[]}} gives callback(0,
                            // ERROR_NO_DATA, null).
                            callback(status, ErrorCode.ERROR_NO_DATA, null);
                        }
                    }

                }
                catch (WelnetorException ex)
                {
                    FendaRio.Common.logHelper.Error(this.GetType(), "", ex);

                    // The exception's own status and intend are forwarded, with its message text
                    // as the payload.
                    callback(ex.Status, ex.Intend, ex.Message);

                }
                catch (Exception ex)
                {
                        
                    Console.WriteLine(ex.Message);
                    FendaRio.Common.logHelper.Error(this.GetType(), "", ex);
                    
                    // Any other failure reports INNER_ERROR in both the status and intend slots,
                    // with the exception object itself as the payload.
                    callback(ErrorCode.INNER_ERROR, ErrorCode.INNER_ERROR, ex);
                }
            };

            // BeginInvoke runs the delegate on a thread-pool thread and returns at once, so the
            // callback runs on that worker thread, not on the caller's.
            del.BeginInvoke(null, null);
        }


        

        /// <summary>
        /// Synchronous variant: no status check, no catch, and default serializer settings, so HTTP
        /// or JSON errors propagate to the caller.
        /// </summary>
        public RetPackageList Send(string url = "/wise/index/teabaglist")
        {
            string ret = HttpRequest.PostUrl<ProtocolGetClassPackageList>(url, this);

            return Newtonsoft.Json.JsonConvert.DeserializeObject<RetPackageList>(ret);
        }
    }




    /// <summary>
    /// Expects a reply shaped as {"data":{"page":{...},"data":[...]}}; both levels use the key
    /// data.
    /// </summary>
    public class RetPackageList : ReceiveBase
    {
        private Data _data;

        public Data data
        {
            get { return _data; }
            set { _data = value; }
        }

        

        //data
        public class Data
        {
            //展示分页数据
            private Page _page;

            /// <summary>
            /// Paging block of the reply; SendAsync fills this type only when that block has
            /// content.
            /// </summary>
            public Page page
            {
                get { return _page; }
                set { _page = value; }
            }

            private System.Collections.Generic.List<Package> _data;

            /// <summary>
            /// List of packages for the requested page; stays null when the key is absent.
            /// </summary>
            public System.Collections.Generic.List<Package> data
            {
                get { return _data; }
                set { _data = value; }
            }

        }
    }



    /// <summary>
    /// Paging values arrive as text, so a caller comparing currentPage with totalPage must parse
    /// them; only showPages is typed as a list of integers.
    /// </summary>
    public class Page
    {
        private string _prev;

        public string prev
        {
            get { return _prev; }
            set { _prev = value; }
        }
        private System.Collections.Generic.List<Int32> _showPages;

        public System.Collections.Generic.List<Int32> showPages
        {
            get { return _showPages; }
            set { _showPages = value; }
        }
        private string _next;

        public string next
        {
            get { return _next; }
            set { _next = value; }
        }
        private string _url;
        public string url
        {
            get { return _url; }
            set { _url = value; }
        }

        private string _start;

        public string start
        {
            get { return _start; }
            set { _start = value; }
        }
        private string _per;

        public string per
        {
            get { return _per; }
            set { _per = value; }
        }
        private string _totalPage;

        public string totalPage
        {
            get { return _totalPage; }
            set { _totalPage = value; }
        }
        private string _totalRows;

        public string totalRows
        {
            get { return _totalRows; }
            set { _totalRows = value; }
        }
        private string _currentPage;

        public string currentPage
        {
            get { return _currentPage; }
            set { _currentPage = value; }
        }

    }


    /// <summary>
    /// OptOut serializes every public member not marked JsonIgnore, so each property below maps to
    /// a JSON key spelled exactly like it, underscores included.
    /// </summary>
    [JsonObject(MemberSerialization.OptOut)]
    public class Package
    {
        private string _id;
        public string id
        {
            get { return _id; }
            set { _id = value; }
        }
        private string _name;
        public string name
        {
            get { return _name; }
            set { _name = value; }
        }
        private string _teaId;
        public string teaId
        {
            get { return _teaId; }
            set { _teaId = value; }
        }
        private string _bookId;
        public string bookId
        {
            get { return _bookId; }
            set { _bookId = value; }
        }
        private string _creTime;
        public string creTime
        {
            get { return _creTime; }
            set { _creTime = value; }
        }
        private string _rewriteTime;
        public string rewriteTime
        {
            get { return _rewriteTime; }
            set { _rewriteTime = value; }
        }
        private string _isDel;
        public string isDel
        {
            get { return _isDel; }
            set { _isDel = value; }
        }
        private string _isUsed;
        public string isUsed
        {
            get { return _isUsed; }
            set { _isUsed = value; }
        }
        private string _secId;
        public string secId
        {
            get { return _secId; }
            set { _secId = value; }
        }
        private string _unitstartId;
        public string unitstartId
        {
            get { return _unitstartId; }
            set { _unitstartId = value; }
        }
        private string _unitendId;
        public string unitendId
        {
            get { return _unitendId; }
            set { _unitendId = value; }
        }
        private string _unitstartName;
        public string unitstartName
        {
            get { return _unitstartName; }
            set { _unitstartName = value; }
        }
        private string _unitendName;
        public string unitendName
        {
            get { return _unitendName; }
            set { _unitendName = value; }
        }
        private string _bookName;
        public string bookName
        {
            get { return _bookName; }
            set { _bookName = value; }
        }
        private string _package;
        public string package
        {
            get { return _package; }
            set { _package = value; }
        }
        private string _bale_time;
        public string bale_time
        {
            get { return _bale_time; }
            set { _bale_time = value; }
        }
        private string _checksum;
        public string checksum
        {
            get { return _checksum; }
            set { _checksum = value; }
        }
        private string _is_down;
        public string is_down
        {
            get { return _is_down; }
            set { _is_down = value; }
        }
        private string _number;
        public string number
        {
            get { return _number; }
            set { _number = value; }
        }
        private string _time;
        public string time
        {
            get { return _time; }
            set { _time = value; }
        }
        private string _anoname;
        public string anoname
        {
            get { return _anoname; }
            set { _anoname = value; }
        }
        private string _is_wisepc;
        public string is_wisepc
        {
            get { return _is_wisepc; }
            set { _is_wisepc = value; }
        }
    }
}
