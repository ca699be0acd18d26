/*
 * Holds a received reply whose nested data object carries status, result and score, all kept as
 * strings.
 */
namespace FendaRio.Protocol {
    public class RetPenTempAnsSubmit : ReceiveBase {
        public Data data { get; set; }
        public class Data {
            public string status { get; set; }
            public string result { get; set; }
            public string score { get; set; }
        }
    }
}
