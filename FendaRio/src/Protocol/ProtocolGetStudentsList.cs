/*
 * Requests the student list for one class bag and parses the reply. SendAsync posts this object to
 * /wisepc/index/getflaglist on a BeginInvoke delegate and reads status. Status 1 yields
 * data.intend and a NormalError. Any other status yields a studentTotalInfo whose list is
 * reordered by allindex before the callback receives it. TransLevel carries the list with online
 * and total counts, and studentInfo describes one student.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using FendaRio.Common;

namespace FendaRio.Protocol
{
    internal class ProtocolGetStudentsList : RequestBase
    {
        /// <summary>
        /// The class bag id from the constructor; it is the request's only own field.
        /// </summary>
        private string m_classbag;

        public string classbag
        {
            get { return m_classbag; }
            set { m_classbag = value; }
        }

        public ProtocolGetStudentsList(string _bagid)
        {
            classbag = _bagid;
        }


        /// <summary>
        /// Same callback protocol, except that on success the list is sorted by allindex before the
        /// callback runs. A WelnetorException reports its own status and intend, and any other
        /// exception reports -1 and -4.
        /// </summary>
        public void SendAsync(RespondCallbackHandler callback)
        {
            // A null callback means no request is sent at all.
            if (callback != null)
            {
                DelegatePost asyncHandler = new DelegatePost(delegate
                {
                    try
                    {
                        string request_result = HttpRequest.PostUrl<ProtocolGetStudentsList>("/wisepc/index/getflaglist", this);
                        Newtonsoft.Json.Linq.JObject jobs_result = Newtonsoft.Json.Linq.JObject.Parse(request_result);
                        int _status = (int)jobs_result.SelectToken("status");
                        int intend = 0;
                        // For {"status":1,"data":{"intend":"2"}} the callback gets (1, 2,
                        // NormalError); other statuses keep intend at 0.
                        if (_status == 1)
                        {
                            IDictionary<string, Newtonsoft.Json.Linq.JToken> data = (Newtonsoft.Json.Linq.JObject)jobs_result["data"];
                            Newtonsoft.Json.Linq.JToken intend_jt = data["intend"];
                            intend = int.Parse(intend_jt.ToString());
                            var error = Newtonsoft.Json.JsonConvert.DeserializeObject<NormalError>(request_result);
                            callback(_status, intend, error);
                        }
                        else
                        {
                            studentTotalInfo ret = Newtonsoft.Json.JsonConvert.DeserializeObject<studentTotalInfo>(request_result);
                            // Sorting happens here, on the worker thread, so callers always
                            // receive the reordered list. If data or its studentList is null, this
                            // throws and the general catch reports it instead.
                            ret.data.StudentListOrderByIndex();
                            callback(_status, intend, ret);
                        }
                    }

                    catch (WelnetorException ee)
                    {
                        logHelper.Error(this.GetType(), "", ee);
                        callback(ee.Status, ee.Intend, ee.Message);
                    }
                    catch (Exception e)
                    {
                        Console.WriteLine(e.Message);
                        logHelper.Error(this.GetType(), "", e);
                        callback(ErrorCode.INNER_ERROR, ErrorCode.ERROR_CANNOT_DECODE_JSON, e);
                    }

                });
                asyncHandler.BeginInvoke(null, null);
            }
        }

    }


    /// <summary>
    /// Reply shape for a status other than 1, wrapping the TransLevel payload.
    /// </summary>
    public class studentTotalInfo : ReceiveBase
    {
        private TransLevel m_data;

        public TransLevel data
        {
            get { return m_data; }
            set { m_data = value; }
        }
    }

    public class TransLevel
    {
        /// <summary>
        /// The list is replaced, not sorted in place, by StudentListOrderByIndex, so references
        /// taken earlier keep the old order.
        /// </summary>
        private List<FendaRio.Protocol.studentInfo> m_studentList;
        private int m_online;
        private int m_total;



        public List<FendaRio.Protocol.studentInfo> studentList
        {
            get { return m_studentList; }
            set { m_studentList = value; }
        }


        public int online
        {
            get { return m_online; }
            set { m_online = value; }
        }

        public int total
        {
            get { return m_total; }
            set { m_total = value; }
        }


        /// <summary>
        /// allindex is a string, so the order is the default culture-aware string order, not
        /// numeric. For example, "2", "10", "1" becomes "1", "10", "2". OrderBy is stable, so equal
        /// keys keep their reply order. A null list makes the query throw.
        /// </summary>
        public void StudentListOrderByIndex()
        {
            m_studentList = (from i in m_studentList
                             orderby i.allindex
                             select i).ToList();

        }
    }



    public class studentInfo : IComparable
    {
        private int m_online;
        private int m_uid;
        private string m_username;
        private string m_index;
        private string m_allindex;
        private string m_avator;
        private int m_awarded;
        private int m_maxAward;
        private string m_userid;




        public int online
        {
            get { return m_online; }
            set { m_online = value; }
        }

        public int uid
        {
            get { return m_uid; }
            set { m_uid = value; }
        }

        public string username
        {
            get { return m_username; }
            set { m_username = value; }
        }

        public string index
        {
            get { return m_index; }
            set { m_index = value; }
        }

        public string allindex
        {
            get { return m_allindex; }
            set { m_allindex = value; }
        }

        public string avator
        {
            get { return m_avator; }
            set { m_avator = value; }
        }

        public int awarded
        {
            get { return m_awarded; }
            set { m_awarded = value; }
        }

        public int maxAward
        {
            get { return m_maxAward; }
            set { m_maxAward = value; }
        }

        public string userid
        {
            get { return m_userid; }
            set { m_userid = value; }
        }

        public int CompareTo(object obj)
        {
            return 0;
        }

    }
}
