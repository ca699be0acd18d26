/*
 * Models the local borough reply: the ReceiveBase fields plus a data list of counties, each with a
 * city id, name and county id, filled by Json.NET matching property names.
 */
using FendaRio.Model.RespondApi;
using System.Collections.Generic;

namespace FendaRio.Protocol
{
    public class RetBorough : ReceiveBase
    {
        /// <summary>
        /// Left null when the reply has no data array.
        /// </summary>
        private List<County> _data;
        public List<County> data
        {
            get { return _data; }
            set { _data = value; }
        }
    }

    public class County
    {
        private string _city_id;
        public string city_id
        {
            get { return _city_id; }
            set { _city_id = value; }
        }
        private string _name;
        public string name
        {
            get { return _name; }
            set { _name = value; }
        }
        private string _county_id;
        public string county_id
        {
            get { return _county_id; }
            set { _county_id = value; }
        }
    }
}
