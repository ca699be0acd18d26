using System.Collections.Generic;
using RecordLibrary;

namespace quarora
{
    /// <summary>
    /// Receives every reply of RbtCloud: key names the call (see RbtCloud), data is the raw JSON.
    /// </summary>
    public delegate void ResultCallback_t(int key, string data);

    /// <summary>
    /// Recognition language. The name minus its four-character prefix is sent, so lan_zh_CN goes
    /// out as "zh_CN"; lan_None is sent as an empty string.
    /// </summary>
    public enum eLanguage
    {
        lan_None = 0,
        lan_en_US = 1,
        lan_zh_CN = 2,
    };

    /// <summary>
    /// Sample source of a block. The name minus its four-character prefix is sent, with '_' as '-'.
    /// </summary>
    public enum eSampleSource
    {
        src_None = 0,
    };

    /// <summary>
    /// One pen sample as the pads report it (see onOriginData).
    /// </summary>
    public struct Hf_Pen_Info
    {
        public ushort s;
        public ushort x;
        public ushort y;
        public ushort p;
    }

    /// <summary>
    /// 手写笔记录采集点, with whole-number coordinates and pressure, packed two bytes each.
    /// </summary>
    public class RecogPoint
    {
        public int bIndex { get; set; }
        public int bPenStatus { get; set; }
        public int bx { get; set; }
        public int by { get; set; }
        public int bPress { get; set; }
    }

    /// <summary>
    /// An area of a note for recognition. The Str_ strings, when set, win over the enum values.
    /// </summary>
    public struct BlockAreaInfo
    {
        public string key;
        public float fX;
        public float fY;
        public float fW;
        public float fH;
        public eLanguage language;
        public eSampleSource sample;
        public string Str_language;
        public string Str_lexicon;
        public string Str_sample;
    }

    /// <summary>
    /// An area as sent inside the "areas" JSON text.
    /// </summary>
    public struct BlockArea
    {
        public string key;
        public float x;
        public float y;
        public float w;
        public float h;
        public string language;
        public string lexicon;
        public string sample;
    }

    public struct ResultInfo
    {
        public int code;
        public string msg;
    }

    public class SetResultCallBackInfo
    {
        public int key;
        public string data;
    }

    public struct CreateBlockInfo
    {
        public int code;
        public string msg;
        public BlockInfo data;
    }

    public struct PostCreate
    {
        public string user_id;
        public string e;
        public string title;
        public string source;
        public int device_type;
        public int direct;
        public string areas;
        public string language;
    }

    public struct PostAppend
    {
        public string user_id;
        public string e;
        public string note_key;
        public string trails;
        public string source;
        public string draw;
    }

    public struct PostCloudCreate
    {
        public string user_id;
        public string e;
        public string title;
        public string source;
        public int device_type;
        public int direct;
        public string note_key;
        public string block_key;
    }

    public struct PostCloudCreateBlock
    {
        public string user_id;
        public string e;
        public string note_key;
        public string block_key;
        public string source;
    }

    public struct PostCloudCreateBlockAutoRecog
    {
        public string user_id;
        public string e;
        public string note_key;
        public string source;
        public string language;
        public string lexicon;
        public string sample;
        public int follow;
    }

    public struct PostCloudCreateTrailsSingle
    {
        public string user_id;
        public string e;
        public string block_key;
        public string data;
        public string source;
    }

    public struct PostStartRecog
    {
        public string user_id;
        public string e;
        public string block_key;
        public string source;
        public string language;
        public string areaStr;
    }

    public struct PostRecog
    {
        public string user_id;
        public string e;
        public string note_key;
        public string source;
    }

    public struct PostRecogByBlock
    {
        public string user_id;
        public string e;
        public string block_key;
        public string source;
    }
}
