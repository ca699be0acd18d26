/*
 * Searches schools by keyword and page, optionally narrowed by coordinates, province, city and
 * city code. SendAsync posts this object on a BeginInvoke delegate and branches on status. Status
 * 1 yields data.intend and a NormalError. Any other status yields a RetSchools holding a TitleBody
 * page of School entries. Send skips the status check and deserializes the reply straight into
 * RetSchools. Neither method touches the stored token.
 */
using System;
using System.Collections.Generic;
using System.Security.Cryptography;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using FendaRio.Common;


namespace FendaRio.Protocol
{
    public class RequestSearchSchool : RequestBase
    {
        private string m_key;
        private string m_page;
        private string m_latitude;
        private string m_longitude;
        private string m_province;
        private string m_city;
        private string m_cityCode;

        public string key
        {
            get { return m_key; }
            set { m_key = value; }
        }

        public string page
        {
            get { return m_page; }
            set { m_page = value; }
        }

        public string latitude
        {
            get { return m_latitude; }
            set { m_latitude = value; }
        }

        public string longitude
        {
            get { return m_longitude; }
            set { m_longitude = value; }
        }

        public string province
        {
            get { return m_province; }
            set { m_province = value; }
        }

        public string city
        {
            get { return m_city; }
            set { m_city = value; }
        }

        public string cityCode
        {
            get { return m_cityCode; }
            set { m_cityCode = value; }
        }

        /// <summary>
        /// Only key and page are required. The other fields default to empty strings, so unused
        /// location filters are "" rather than null.
        /// </summary>
        public RequestSearchSchool(string _key, string _page,
                                    string _city = "",
                                    string _latitude = "",
                                    string _longitude = "",
                                    string _province = "",
                                    string _cityCode = "")
        {
            key = _key;
            page = _page;
            city = _city;
            latitude = _latitude;
            longitude = _longitude;
            province = _province;
            cityCode = _cityCode;
        }

        /// <summary>
        /// The url parameter lets callers target another path, with /wise/area/searchschool as the
        /// default. A null callback sends nothing.
        /// </summary>
        public void SendAsync(RespondCallbackHandler callback, string url = "/wise/area/searchschool")
        {
            if (callback != null)
            {
                DelegatePost asyncHandler = new DelegatePost(delegate
                {
                    try
                    {
                        string request_result = HttpRequest.PostUrl<RequestSearchSchool>(url, this);
                        JObject jobs_result = JObject.Parse(request_result);
                        int _status = (int)jobs_result.SelectToken("status");
                        int intend = 0;
                        // Status 1 reads data.intend as an integer. For example, intend "4" gives
                        // a callback of (1, 4, NormalError).
                        if (_status == 1)
                        {
                            IDictionary<string, JToken> data = (JObject)jobs_result["data"];
                            JToken intend_jt = data["intend"];
                            intend = int.Parse(intend_jt.ToString());
                            var error = JsonConvert.DeserializeObject<NormalError>(request_result);
                            callback(_status, intend, error);
                        }
                        else
                        {
                            RetSchools ret_result = JsonConvert.DeserializeObject<RetSchools>(request_result);
                            callback(_status, intend, ret_result);
                        }

                    }

                    catch (Exception e)
                    {
                        Console.WriteLine(e.Message);
                        logHelper.Error(this.GetType(), "", e);
                        callback(ErrorCode.INNER_ERROR, ErrorCode.INNER_ERROR, e);
                    }

                });
                asyncHandler.BeginInvoke(null, null);
            }
        }

        /// <summary>
        /// Any reply body is deserialized as RetSchools whatever its status, and exceptions
        /// propagate to the caller.
        /// </summary>
        public RetSchools Send(string url = "/wise/area/searchschool")
        {
            string request_result = HttpRequest.PostUrl<RequestSearchSchool>(url, this);
            return JsonConvert.DeserializeObject<RetSchools>(request_result);
        }
    }


    public class RetSchools : ReceiveBase
    {
        private TitleBody m_data;

        public TitleBody data
        {
            get { return m_data; }
            set { m_data = value; }
        }

    }


    /// <summary>
    /// total and current arrive as strings, so any paging arithmetic must parse them first.
    /// </summary>
    public class TitleBody : ReceiveBase
    {
        private List<School> m_list;
        private string m_total;
        private string m_current;


        public List<School> list
        {
            get { return m_list; }
            set { m_list = value; }
        }

        public string total
        {
            get { return m_total; }
            set { m_total = value; }
        }

        public string current
        {
            get { return m_current; }
            set { m_current = value; }
        }

    }

    /// <summary>
    /// Every field of a school entry is a string, including the ids.
    /// </summary>
    public class School
    {
        private string m_city_id;
        private string m_school_id;
        private string m_school_name;
        private string m_city_name;
        private string m_province_id;
        private string m_province_name;
        private string m_county_id;
        private string m_county_name;

        public string city_id
        {
            get { return m_city_id; }
            set { m_city_id = value; }
        }


        public string school_id
        {
            get { return m_school_id; }
            set { m_school_id = value; }
        }


        public string school_name
        {
            get { return m_school_name; }
            set { m_school_name = value; }
        }


        public string city_name
        {
            get { return m_city_name; }
            set { m_city_name = value; }
        }


        public string province_id
        {
            get { return m_province_id; }
            set { m_province_id = value; }
        }


        public string province_name
        {
            get { return m_province_name; }
            set { m_province_name = value; }
        }


        public string county_id
        {
            get { return m_county_id; }
            set { m_county_id = value; }
        }


        public string county_name
        {
            get { return m_county_name; }
            set { m_county_name = value; }
        }

    }

}
