/*
 * Models a received message derived from ReceiveBase, whose nested Data object carries three
 * strings, status, token and uid, each read and written directly through its own backing field.
 */
namespace FendaRio.Protocol
{
    public class RetQRToken:ReceiveBase
    {
        Data _data;
        public Data data
        {
            get => _data;
            set => _data = value;
        }

        public class Data
        {
            string _status;
            public string status
            {
                get => _status;
                set => _status = value;

            }
            string _token;
            public string token
            {
                get => _token;
                set => _token = value;
            }
            string _user;
            /// <summary>
            /// Exposed as uid but stored in _user, so both names hold the same value.
            /// </summary>
            public string uid
            {
                get => _user;
                set => _user = value;
            }
        }
    }
}
