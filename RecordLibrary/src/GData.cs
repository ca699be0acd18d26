/*
 * Data contracts for the JSON of a recognition session. The MyScriptOperation subclasses build
 * operation messages whose type member is set in each constructor. The input classes carry stroke
 * components, and the MyScriptResponse and MyScriptResult classes hold fields read back from JSON.
 * A DataMember with no Name is written under its property name, so renaming a property changes the
 * JSON key. Base-class members are serialized along with the derived ones. Data contract
 * serializers create objects without running constructors, so on deserialization type comes from
 * the JSON.
 */
using System.Collections.Generic;
using System.Runtime.Serialization;

namespace RecordLibrary
{
    [DataContract]
    public class MyScriptOperation
    {
        /// <summary>
        /// Constructors of base classes run first, so a value set in a subclass constructor
        /// replaces the one set by its base.
        /// </summary>
        [DataMember]
        public string type { get; set; }
    }

    [DataContract]
    public class MyScriptOperation_Initialization : MyScriptOperation
    {
        [DataMember]
        public string applicationKey { get; set; }

        public MyScriptOperation_Initialization(string _applicationKey)
        {
            this.type = "applicationKey";
            this.applicationKey = _applicationKey;
        }
    }

    [DataContract]
    public  class MyScriptOperation_Reset : MyScriptOperation
    {
        public MyScriptOperation_Reset()
        {
            // Reset carries only the inherited type member, but the class still needs
            // [DataContract], because the serializer rejects an unmarked subclass of a data
            // contract type.
            this.type = "reset";
        }
    }

    [DataContract]
    public class MyScriptOperation_HMACChallenge : MyScriptOperation_Initialization
    {
        [DataMember]
        public string challenge { get; set; }
        [DataMember]
        public string hmac { get; set; }

        public MyScriptOperation_HMACChallenge(string _applicationKey, string _challenge, string _hmac)
            : base(_applicationKey)
        {
            // Overwrites the value set by the base constructor, so this message serializes type
            // hmac together with applicationKey, challenge and hmac.
            this.type = "hmac";
            this.challenge = _challenge;
            this.hmac = _hmac;
        }
    }

    [DataContract]
    public class Input_TimedComponent : Input_Component
    {
        [DataMember]
        public List<double> t { get; set; }
    }

    [DataContract]
    public class MyScriptOperation_Write : MyScriptOperation
    {
        [DataMember]
        public string userId { get; set; }
        [DataMember]
        public string containerId { get; set; }
        [DataMember]
        public string containerType { get; set; }

        /// <summary>
        /// Sets no type, so type stays null unless a subclass constructor assigns it.
        /// </summary>
        public MyScriptOperation_Write(string _userId, string _containerId, string _containerType)
        {
            this.userId = _userId;
            this.containerId = _containerId;
            this.containerType = _containerType;
        }
    }

    /// <summary>
    /// 算式模式
    /// </summary>
    [DataContract]
    public class MyScriptOperation_Start_Math : MyScriptOperation_Write_Math
    {
        /// <summary>
        /// Left null by the constructor. Unless it is assigned, the JSON carries parameters as
        /// null, because EmitDefaultValue is left on.
        /// </summary>
        [DataMember]
        public OStart_parameter_Math parameters { get; set; }

        public MyScriptOperation_Start_Math(string _userId, string _containerId, string _containerType)
            : base(_userId, _containerId, _containerType)
        {
            this.type = "start";
        }
    }

    [DataContract]
    public class OStart_parameter_Math
    {
        [DataMember]
        public List<string> resultTypes { get; set; }
        [DataMember]
        public bool columnarOperation { get; set; }
        [DataMember]
        public List<string> userResources { get; set; }
    }

    [DataContract]
    public class MyScriptOperation_Continue_Math : MyScriptOperation_Write_Math
    {
        [DataMember]
        public string instanceId { get; set; }

        public MyScriptOperation_Continue_Math(string _userId, string _containerId, string _containerType, string _instanceId)
            : base(_userId, _containerId, _containerType)
        {
            this.type = "continue";
            // Uses the same JSON key as MyScriptResult.instanceId, so a value read from a result
            // can be passed in unchanged.
            this.instanceId = _instanceId;
        }
    }

    [DataContract]
    public class OStart_inputUnit
    {
        [DataMember]
        public string textInputType { get; set; }
        /// <summary>
        /// These components add per-point times t, unlike the plain Input_Component list in
        /// MyScriptInput.
        /// </summary>
        [DataMember]
        public List<Input_TimedComponent> components { get; set; }
    }

    [DataContract]
    public class MyScriptOperation_Start_Text : MyScriptOperation_Write_Text
    {
        /// <summary>
        /// Named textParameter, unlike parameters in MyScriptOperation_Start_Math, so the two start
        /// messages use different keys. It stays null until assigned.
        /// </summary>
        [DataMember]
        public OStart_parameter_Text textParameter { get; set; }

        public MyScriptOperation_Start_Text(string _userId, string _containerId, string _containerType)
            : base(_userId, _containerId, _containerType)
        {
            this.type = "start";
        }
    }

    /// <summary>
    /// JSON字符串 转对象中的数据类
    /// </summary>
    [DataContract]
    public class OStart_parameter_Text
    {
        [DataMember]
        public string language { get; set; }
    }

    [DataContract]
    public class MyScriptOperation_Continue_Text : MyScriptOperation_Write_Text
    {
        [DataMember]
        public string instanceId { get; set; }

        public MyScriptOperation_Continue_Text(string _userId, string _containerId, string _containerType, string _instanceId)
            : base(_userId, _containerId, _containerType)
        {
            this.type = "continue";
            this.instanceId = _instanceId;
        }
    }

    [DataContract]
    public class MyScriptInput
    {
        [DataMember]
        public List<Input_Component> components { get; set; }
    }

    [DataContract]
    public class MyScriptInput_MATH
    {
        [DataMember]
        public MATHInput_parameter parameter { get; set; }
    }

    /// <summary>
    /// JSON字符串 转对象中的数据类
    /// </summary>
    [DataContract]
    public class MATHInput_parameter
    {
        [DataMember]
        public MATHInput_textParameter textParameter { get; set; }
    }

    /// <summary>
    /// JSON字符串 转对象中的数据类
    /// </summary>
    [DataContract]
    public class MATHInput_textParameter
    {
        [DataMember]
        public string language { get; set; }
    }

    /// <summary>
    /// Adds the same three members as OStart_parameter_Math, but at the top level next to
    /// components instead of nested.
    /// </summary>
    [DataContract]
    public class MyScriptInput_TEXT : MyScriptInput
    {
        [DataMember]
        public List<string> resultTypes { get; set; }
        [DataMember]
        public bool columnarOperation { get; set; }
        [DataMember]
        public List<string> userResources { get; set; }
    }

    /// <summary>
    /// 返回响应内容类
    /// </summary>
    [DataContract]
    public class MyScriptResponse
    {
        [DataMember]
        public string type { get; set; }
        /// <summary>
        /// Declared as a plain string here, while the MyScriptResult subclasses declare result as
        /// an object.
        /// </summary>
        [DataMember]
        public string result { get; set; }
    }

    [DataContract]
    public class MyScriptResult
    {
        [DataMember]
        public string type { get; set; }
        [DataMember]
        public string instanceId { get; set; }
        [DataMember]
        public string msg { get; set; }
    }

    /// <summary>
    /// MySript
    /// </summary>
    [DataContract]
    public class MyScriptResult_Math : MyScriptResult
    {
        /// <summary>
        /// Members missing from the JSON keep their defaults, so result and its results list can be
        /// null and need a check before use.
        /// </summary>
        [DataMember]
        public MathResult_result result { get; set; }
    }

    /// <summary>
    /// JSON字符串 转对象中的数据类
    /// </summary>
    [DataContract]
    public class MathResult_result
    {
        [DataMember]
        public List<MathResult_resultInfo> results { get; set; }
    }

    /// <summary>
    /// JSON字符串 转对象中的数据类
    /// </summary>
    [DataContract]
    public class MathResult_resultInfo
    {
        [DataMember]
        public string type { get; set; }
        [DataMember]
        public string value { get; set; }
    }

    //=============================================================================


    /// <summary>
    /// 文本 Json字符串转类
    /// </summary>
    [DataContract]
    public class MyScriptResult_Text : MyScriptResult
    {
        [DataMember]
        public TextResult_result result { get; set; }
    }

    /// <summary>
    /// JSON字符串 转对象中的数据类
    /// </summary>
    [DataContract]
    public class TextResult_result
    {
        [DataMember]
        public TextResult_textSegmentResult textSegmentResult { get; set; }
    }

    /// <summary>
    /// JSON字符串 转对象中的数据类
    /// </summary>
    [DataContract]
    public class TextResult_textSegmentResult
    {
        /// <summary>
        /// Stays 0 when the member is absent from the JSON, which looks the same as an explicit 0;
        /// candidates stays null in that case.
        /// </summary>
        [DataMember]
        public int selectedCandidateIdx { get; set; }
        [DataMember]
        public List<TextResult_candidate> candidates { get; set; }
    }

    /// <summary>
    /// JSON字符串 转对象中的数据类
    /// </summary>
    [DataContract]
    public class TextResult_candidate
    {
        [DataMember]
        public string label { get; set; }
        /// <summary>
        /// A float, so it keeps about seven significant digits, while resemblanceScore is a double.
        /// </summary>
        [DataMember]
        public float normalizedScore { get; set; }
        [DataMember]
        public double resemblanceScore { get; set; }
        /// <summary>
        /// Declared as a string, so only a JSON string or null deserializes into it.
        /// </summary>
        [DataMember]
        public string children { get; set; }
    }
   
}
