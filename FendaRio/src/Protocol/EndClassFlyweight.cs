using FendaRio.Protocol.common;

namespace FendaRio.Protocol
{
    public class EndClassFlyweight
    {
        public static ProtocolEndClass GetFlyweight(string _classbag, string _classid, Scene scene = Scene.kCourse)
        {
            // The key is the type name followed by the bag id, the class id and the scene, each
            // after a ':'. For example, bag "b1" and class "c2" give "ProtocolEndClass:b1:c2:kCourse".
            string key = typeof(ProtocolEndClass).Name + ":" + _classbag + ":" + _classid + ":" + scene;
            RequestBase request = FlyweightBase.GetFlyweight(key, (mapRequest) =>
            {
                mapRequest[key] = new ProtocolEndClass(_classbag, _classid, scene);
            });
            return request as ProtocolEndClass;
        }
    }
}
