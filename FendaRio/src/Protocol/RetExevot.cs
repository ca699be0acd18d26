/*
 * Defines the receive-side types that Json.NET fills from a reply whose data block describes a
 * class and what is running in it. RetExevot wraps a Data object holding class fields, two
 * separate status records, a list of content items and a list of filter strings. Nearly every leaf
 * value is a string, so numeric or flag fields must be parsed by the caller. A key missing from
 * the reply leaves its property null; a missing list is null, not empty. Item.info is left
 * untyped, and the nested ItemAudio, ItemWeb, ItemVideo and ItemPPT types are not used by any
 * property here.
 */
using System;
using System.Collections.Generic;

namespace FendaRio.Protocol
{
    /// <summary>
    /// Top-level reply type; the class's content sits entirely under the data key.
    /// </summary>
    public class RetExevot : ReceiveBase
    {
        private Data _data;

        public Data data
        {
            get { return _data; }
            set { _data = value; }
        }

        /// <summary>
        /// Payload of the reply; every member is a plain get/set wrapper, so deserialization only
        /// copies values and checks nothing.
        /// </summary>
        public class Data
        {
            /// <summary>
            /// A separate object from status below: teastatus maps the key teastatus to
            /// TeacherStatus, while status maps to the nested Status type.
            /// </summary>
            private TeacherStatus _teastatus;

            public TeacherStatus teastatus
            {
                get { return _teastatus; }
                set { _teastatus = value; }
            }

            private string _ison;

            public string ison
            {
                get { return _ison; }
                set { _ison = value; }
            }

            private string _classname;

            public string classname
            {
                get { return _classname; }
                set { _classname = value; }
            }

            /// <summary>
            /// Kept as text; Json.NET writes a JSON number into a string property as its text, so a
            /// count of 30 arrives as "30".
            /// </summary>
            private string _count;

            public string count
            {
                get { return _count; }
                set { _count = value; }
            }

            private Status _status;

            public Status status
            {
                get { return _status; }
                set { _status = value; }
            }

            private string _classid;

            public string classid
            {
                get { return _classid; }
                set { _classid = value; }
            }

            private string _name;

            public string name
            {
                get { return _name; }
                set { _name = value; }
            }

            private string _stunum;

            public string stunum
            {
                get { return _stunum; }
                set { _stunum = value; }
            }

            private string _classbag;

            public string classbag {
                get { return _classbag; }
                set { _classbag = value; }
            }

            /// <summary>
            /// Content entries in reply order; null, not an empty list, when the key is absent.
            /// </summary>
            private List<Item> _list;

            public List<Item> list
            {
                get { return _list; }
                set { _list = value; }
            }

            /// <summary>
            /// Each JSON array element must be a string or a scalar that converts to one; an object
            /// element makes deserialization fail.
            /// </summary>
            private List<string> _filter;

            public List<string> filter
            {
                get { return _filter; }
                set { _filter = value; }
            }
           

            /// <summary>
            /// Status block keyed teastatus; every value, including picnum and the lockscreen and
            /// webcontrol settings, is held as text, so the caller parses it to use it as a number
            /// or flag.
            /// </summary>
            public class TeacherStatus
            {
                private string _classbagid;

                public string classbagid
                {
                    get { return _classbagid; }
                    set { _classbagid = value; }
                }

                private string _bagid;

                public string bagid
                {
                    get { return _bagid; }
                    set { _bagid = value; }
                }

                private string _classid;

                public string classid
                {
                    get { return _classid; }
                    set { _classid = value; }
                }

                /// <summary>
                /// The backing field's spelling does not matter to Json.NET; the JSON key is the
                /// property name isonclass.
                /// </summary>
                private string _isonclas;
                public string isonclass
                {
                    get { return _isonclas; }
                    set { _isonclas = value; }
                }

                private string _pptkey;

                public string pptkey
                {
                    get { return _pptkey; }
                    set { _pptkey = value; }
                }

                private string _picnum;

                public string picnum
                {
                    get { return _picnum; }
                    set { _picnum = value; }
                }

                private string _classbagname;

                public string classbagname
                {
                    get { return _classbagname; }
                    set { _classbagname = value; }
                }

                private string _lockscreen;

                public string lockscreen
                {
                    get { return _lockscreen; }
                    set { _lockscreen = value; }
                }

                private string _webcontrol;

                public string webcontrol
                {
                    get { return _webcontrol; }
                    set { _webcontrol = value; }
                }

            }

            /// <summary>
            /// One content entry; the common fields are typed, while the type-specific part stays
            /// in info.
            /// </summary>
            public class Item
            {
                private string _id;

                public string id
                {
                    get { return _id; }
                    set { _id = value; }
                }

                private string _key;

                public string key
                {
                    get { return _key; }
                    set { _key = value; }
                }

                private string _time;

                public string time
                {
                    get { return _time; }
                    set { _time = value; }
                }

                private string _type;

                public string type
                {
                    get { return _type; }
                    set { _type = value; }
                }

                /// <summary>
                /// Json.NET matches on the property name, so this reads the JSON key "__id", not
                /// "IDs".
                /// </summary>
                private string _IDs;
                public string __id
                {
                    get { return _IDs; }
                    set { _IDs = value; }
                }

                /// <summary>
                /// Declared as object, so Json.NET stores a JSON object or array here as a JObject
                /// or JArray and a scalar as a primitive value; callers must inspect or convert it
                /// themselves, for example with ToObject&lt;T&gt;().
                /// </summary>
                private Object _info;
                public object info
                {
                    get { return _info; }
                    set { _info = value ; }
                }

                private string _title;

                public string title {
                    get { return _title; }
                    set { _title = value; }
                }

                private string _status;
                public string status
                {
                    get { return _status; }
                    set { _status = value; }
                }

                private string _pathName;
                public string pathName
                {
                    get { return _pathName; }
                    set { _pathName = value; }
                }

                /// <summary>
                /// No property in this file has this type or its siblings below, so deserializing
                /// RetExevot never creates them; they exist only for explicit conversion.
                /// </summary>
                public class ItemAudio {
                    private string _size;
                    public string size {
                        get { return _size; }
                        set { _size = value; }
                    }
                    private string _title;
                    public string title {
                        get { return _title; }
                        set { _title = value; }
                    }
                    private string _filepath;
                    public string filepath {
                        get { return _filepath; }
                        set { _filepath = value; }
                    }
                    private string _audio;
                    public string audio {
                        get { return _audio; }
                        set { _audio = value; }
                    }
                }

                /// <summary>
                /// Only title and links; it carries no size or file path, unlike the media types.
                /// </summary>
                public class ItemWeb
                {
                    private string _title;
                    public string title {
                        get { return _title; }
                        set { _title = value; }
                    }
                    private string _links;
                    public string links {
                        get { return _links; }
                        set { _links = value; }
                    }
                }

                /// <summary>
                /// Same fields as ItemAudio with video in place of audio, plus img.
                /// </summary>
                public class ItemVideo {
                    private string _size;
                    public string size {
                        get { return _size; }
                        set { _size = value; }
                    }
                    private string _title;
                    public string title {
                        get { return _title; }
                        set { _title = value; }
                    }
                    private string _filepath;
                    public string filepath {
                        get { return _filepath; }
                        set { _filepath = value; }
                    }
                    private string _video;
                    public string video {
                        get { return _video; }
                        set { _video = value; }
                    }
                    private string _img;
                    public string img {
                        get { return _img; }
                        set { _img = value; }
                    }
                }

                /// <summary>
                /// Carries only size, title and filepath; it adds no type-specific field of its
                /// own.
                /// </summary>
                public class ItemPPT
                {
                    private string _size;
                    public string size
                    {
                        get { return _size; }
                        set { _size = value; }
                    }
                    private string _title;
                    public string title
                    {
                        get { return _title; }
                        set { _title = value; }
                    }
                    private string _filepath;
                    public string filepath
                    {
                        get { return _filepath; }
                        set { _filepath = value; }
                    }
                }
            }


            /// <summary>
            /// Status record keyed status inside data, with its own id, teaId and timing fields,
            /// separate from TeacherStatus.
            /// </summary>
            public class Status
            {
                private string _id;

                public string id {
                    get { return _id; }
                    set { _id = value; }
                }

                private string _teaId;

                public string teaId {
                    get { return _teaId; }
                    set { _teaId = value; }
                }

                private string _type;
                public string type {
                    get { return _type; }
                    set { _type = value; }
                }
                private string _path;
                public string path {
                    get { return _path; }
                    set { _path = value; }
                }
                private string _class;
                public string @class {
                    get { return _class; }
                    set { _class = value; }
                }
                private string _rid;
                public string rid {
                    get { return _rid; }
                    set { _rid = value; }
                }
                private string _res;
                public string res {
                    get { return _res; }
                    set { _res = value; }
                }
                private string _time;
                public string time {
                    get { return _time; }
                    set { _time = value; }
                }


                /// <summary>
                /// Nested object; stays null when the reply omits ext.
                /// </summary>
                private Ext _ext;
                public Ext ext {
                    get { return _ext; }
                    set { _ext = value; }
                }

                /// <summary>
                /// Nested object whose only field is biz.
                /// </summary>
                private Worktype _worktype;
                public Worktype worktype {
                    get { return _worktype; }
                    set { _worktype = value; }
                }

                private string _ispush;
                public string ispush {
                    get { return _ispush; }
                    set { _ispush = value; }
                }

                private string _diffTime;
                public string diffTime {
                    get { return _diffTime; }
                    set { _diffTime = value; }
                }
                

                /// <summary>
                /// Exposes the reply's "__id" key; the backing field is named _id, but the JSON key
                /// follows the property name.
                /// </summary>
                public class Ext {

                    private string _id;
                    public string __id {
                        get { return _id; }
                        set { _id = value; }
                    }

                }

                /// <summary>
                /// Wraps a single biz string taken from the worktype object.
                /// </summary>
                public class Worktype
                {

                    private string _biz;
                    public string biz {
                        get { return _biz; }
                        set { _biz = value; }
                    }
                }
            }


        }




    }

}
