/*
 * Converts objects to and from XML and JSON strings with the DataContract serializers, using an
 * in-memory stream in between and UTF-8 for the bytes. The methods keep no state, so they can be
 * called in any order. A string from XmlSerialize can be passed back to XmlDeserialize with the
 * same T.
 */
using System;
using System.IO;
using System.Runtime.Serialization.Json;
using System.Text;
using System.Runtime.Serialization;

namespace RecordLibrary
{
    class SerializeHelper
    {
        /// <summary>
        /// 序列化对象成xml字符串
        /// </summary>
        /// <typeparam name="T">obj类型T</typeparam>
        /// <param name="obj">obj对象</param>
        /// <returns>xml字符串</returns>
        public static String XmlSerialize<T>(T obj)
        {
            DataContractSerializer _serializer = new DataContractSerializer(typeof(T));
            MemoryStream _ms = new MemoryStream();
            _serializer.WriteObject(_ms, obj);
            // Writing leaves the stream at its end, so without this rewind ReadToEnd would return
            // an empty string.
            _ms.Position = 0;
            StreamReader _streamReader = new StreamReader(_ms);
            string _xmlString = _streamReader.ReadToEnd();
            _streamReader.Close();
            _ms.Close();
            return _xmlString;
        }

        /// <summary>
        /// 反xml序列化字符串到实体
        /// </summary>
        /// <typeparam name="T">反序列化实体类型</typeparam>
        /// <param name="xml">xml字符串</param>
        /// <returns>实体类</returns>
        public static T XmlDeserialize<T>(string xml)
        {
            DataContractSerializer _serializer = new DataContractSerializer(typeof(T));
            // The XML text becomes UTF-8 bytes for the reader, and a null xml throws before any
            // parsing starts.
            MemoryStream _ms = new MemoryStream(Encoding.UTF8.GetBytes(xml.ToCharArray()));
            // ReadObject throws a serialization error when the root element does not match T's
            // data contract.
            T _reader = (T)_serializer.ReadObject(_ms);
            _ms.Close();
            return _reader;
        }

        /// <summary>
        /// 序列化Json字符串
        /// </summary>
        /// <typeparam name="T"></typeparam>
        /// <param name="t"></param>
        /// <returns></returns>
        public static String JsonSerializer<T>(T t)
        {
            string jsonString = null;
            try
            {
                DataContractJsonSerializer ser = new DataContractJsonSerializer(typeof(T));
                MemoryStream ms = new MemoryStream();
                ser.WriteObject(ms, t);
                // ToArray copies the whole buffer whatever the stream position is, so no rewind is
                // needed here, unlike XmlSerialize.
                jsonString = Encoding.UTF8.GetString(ms.ToArray());
                ms.Close();
            }
            catch (Exception)
            {
                // A failure goes on to the caller, never in place of JSON.
                throw;
            }
            return jsonString;
        }

        /// <summary>
        /// Builds the serializer for the runtime type t instead of T. An object held as a base type
        /// or as object is then written with the members of t.
        /// </summary>
        public static String JsonSerializer<T>(Type t,T obj)
        {
            string jsonString = null;
            try
            {
                DataContractJsonSerializer ser = new DataContractJsonSerializer(t);
                MemoryStream ms = new MemoryStream();
                ser.WriteObject(ms, obj);
                jsonString = Encoding.UTF8.GetString(ms.ToArray());
                ms.Close();
            }
            catch (Exception)
            {
                throw;
            }
            return jsonString;
        }

        /// <summary>
        /// 解析JSON字符串生成对象实体
        /// </summary>
        /// <typeparam name="T">对象类型</typeparam>
        /// <param name="jsonString">json字符串</param>
        /// <returns>对象实体</returns>
        public static T JsonDeserialize<T>(string jsonString)
        {
            DataContractJsonSerializer ser = new DataContractJsonSerializer(typeof(T));
            MemoryStream ms = new MemoryStream(Encoding.UTF8.GetBytes(jsonString));
            // JSON members with no matching field are ignored, and fields missing from the JSON
            // keep their default values.
            T obj = (T)ser.ReadObject(ms);
            return obj;
        }

    }
}
