/*
 * Plain data structs with public fields. CreateNoteInfo and ParseAuthorization are envelopes that
 * pair an int code and a msg with a typed data payload, and the Post structs hold only strings.
 * None has serialization attributes, so the DataContract serializers in SerializeHelper would map
 * each public field to a member of the same name.
 */
using System.Collections.Generic;

namespace RecordLibrary
{
    public struct CreateDataInfo
   {
       public string note_key;
       public string title;
       public string user_key;
       public int device;
       public int direct;
       public string created_at;
       public string updated_at;
       /// <summary>
       /// A copy of this struct shares this list with the original, so changes to its items show
       /// through both copies.
       /// </summary>
       public List<BlockInfo> blocks;
   }

   public struct CreateNoteInfo
   {
       public int code;
       public string msg;
       public CreateDataInfo data;
   }


   public struct AuthorizationInfo
    {
        public string user_id;
        public string recog_key;
    }

    public struct BlockInfo
    {
        public string block_key;
        public string next_key;
    }

    public struct ParseAuthorization
    {
        public int code;
        public string msg;
        public AuthorizationInfo data;
    }

    public struct PostAccess
    {
        public string user_key;
        public string e;
    }

    public struct PostCreate
    {
        public string user_id;
        public string e;
        public string device_type;
        public string direct;
        public string source;
        public string title;
    }

    public struct PostAppend
    {
        public string user_id;
        public string e;
        public string block_key;
        public string trails;
        public string source;
    }
}
