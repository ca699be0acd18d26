/*
 * Models the area-list reply as a three-level tree that Json.NET fills by property name: data
 * holds provinces, each province a list of cities and each city a list of counties. Every id is a
 * string, and each child repeats its parent's id (province_id, city_id) besides sitting in the
 * parent's list.
 */
using FendaRio.Model.RespondApi;
using System.Collections.Generic;

namespace FendaRio.Protocol
{
    public class RetGetAreaList : ReceiveBase
    {
        private  List<ProvinceList> _data;
        public List<ProvinceList> data
        {
            get { return _data; }
            set { _data = value; }
        }
    }



    /// <summary>
    /// A province; its key and allkey are kept as the strings the server sends.
    /// </summary>
    public class ProvinceList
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
        private string _key;
        public string key
        {
            get { return _key; }
            set { _key = value; }
        }
        private string _allkey;
        public string allkey
        {
            get { return _allkey; }
            set { _allkey = value; }
        }

        /// <summary>
        /// A reply without a city array leaves this null, not empty.
        /// </summary>
        private List<CityList> _city;
        public List<CityList> city
        {
            get { return _city; }
            set { _city = value; }
        }
    }

    public class CityList
    {
        private string _id;
        public string id
        {
            get { return _id; }
            set { _id = value; }
        }
        private string _province_id;
        public string province_id
        {
            get { return _province_id; }
            set { _province_id = value; }
        }
        private string _name;
        public string name
        {
            get { return _name; }
            set { _name = value; }
        }
        private string _key;
        public string key
        {
            get { return _key; }
            set { _key = value; }
        }
        /// <summary>
        /// A missing county array likewise leaves this null.
        /// </summary>
        private List<CountyList> _county;
        public List<CountyList> county
        {
            get { return _county; }
            set { _county = value; }
        }

    }

    /// <summary>
    /// The lowest level of the tree, holding no further list.
    /// </summary>
    public class CountyList
    {
        private string _id;
        public string id
        {
            get { return _id; }
            set { _id = value; }
        }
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
    }


}
