/*
 * Models a reply whose data is a list of schools, each with id, name, stage id and keyword as
 * strings, deserialized by Json.NET by property name on top of the ReceiveBase fields.
 */
using FendaRio.Model.RespondApi;
using System.Collections.Generic;

namespace FendaRio.Protocol
{
    public class RetSchools2 : ReceiveBase
    {
        private List<School2> _data;
        /// <summary>
        /// Null when the reply carries no data array.
        /// </summary>
        public List<School2> data
        {
            get { return _data; }
            set { _data = value; }
        }
    }


    public class School2
    {
        private string _id;//学校ID
        public string id
        {
            get { return _id; }
            set { _id = value; }
        }

        private string _name;//学校名字
        public string name
        {
            get { return _name; }
            set { _name = value; }
        }
        private string _st_id;//学段ID
        public string st_id
        {
            get { return _st_id; }
            set { _st_id = value; }
        }
        private string _key;//关键字
        public string key
        {
            get { return _key; }
            set { _key = value; }
        }
    }
}
