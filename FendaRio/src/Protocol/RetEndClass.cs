/*
 * Reply to ending a class; data, holding duration, may be absent.
 */
namespace FendaRio.Protocol
{
    public class RetEndClass : ReceiveBase 
    {
        public DataEndClass data { get; set; }
    }

    public class DataEndClass
    {
        public int duration { get; set; }
    }
}
