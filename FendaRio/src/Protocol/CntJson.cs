/*
 * Describes a JSON payload made of four arrays (sys, ppt, def, media) as plain settable
 * properties, so a serializer can fill it or write it out. Each item class carries key and time
 * strings. Def, PPT and Media also carry a type string. SysItem instead holds an untyped snap
 * value, and a nested Snap shape with name and duration is declared beside it.
 */
using System;
using System.Collections.Generic;

namespace FendaRio.Protocol
{
    public class CntJson
    {
        /// <summary>
        /// 执行项数组
        /// </summary>
        public List<SysItem> sys { get; set; }
        /// <summary>
        /// ppt项数组
        /// </summary>
        public List<PPT> ppt { get; set; }
        /// <summary>
        /// def自定义数组
        /// </summary>
        public List<Def> def { get; set; }
        /// <summary>
        /// 音频/视频数组
        /// </summary>
        public List<Media> media { get; set; }


        public class SysItem
        {
           public string key { get; set; }
           public string time { get; set; }
           /// <summary>
           /// This is declared as Object rather than Snap, so the value is kept without a fixed
           /// shape. The nested Snap class below is not the declared type of this property.
           /// </summary>
           public Object snap { get; set; }

           public class Snap
           {
               public string name { get; set; }    
               public string duration { get; set; }    
           }   
        }   

        public class Def
        {
              public string key { get; set; }
              public string time { get; set; }
              public string type { get; set; }
        }

        public class PPT
        {
            public string key { get; set; }
            public string time { get; set; }
            public string type { get; set; }
        }

        public class Media
        {
            public string key { get; set; }
            public string time { get; set; }
            public string type { get; set; }
        }

    }
}
