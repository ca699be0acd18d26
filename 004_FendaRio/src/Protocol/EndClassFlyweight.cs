using FendaRio.Protocol.common;

namespace FendaRio.Protocol
{
    public class EndClassFlyweight
    {
        public static ProtocolEndClass GetFlyweight(string _classbag, string _classid, Scene scene = Scene.kCourse)
        {
            // The key is the type name followed by the bag id and then the class id, and scene is
            // not part of it. For example, bag "b1" and class "c2" give "ProtocolEndClassb1c2".
            string key = typeof(ProtocolEndClass).Name + _classbag + _classid;
            RequestBase request = FlyweightBase.GetFlyweight(key, (mapRequest) =>
            {
                mapRequest[key] = new ProtocolEndClass(_classbag, _classid, scene);
            });
            return request as ProtocolEndClass;
        }
    }
}
