using FendaRio.ViewModel;
using System.Collections.Generic;

namespace FendaRio.views.Reward {
    /// <summary>
    /// Carries the inputs for one reward operation: vm, px and py, typeId and typeName, userList,
    /// imgDirection and nOperate. The setters store values as given, and userList keeps the
    /// caller's list reference.
    /// </summary>
    public class FlagInputParam {
        private StudentInfoViewModel vm0;
        public StudentInfoViewModel vm {
            get { return vm0; }
            set { vm0 = value; }
        }

        private double px0;
        public double px {
            get { return px0; }
            set { px0 = value; }
        }

        private double py0;
        public double py {
            get { return py0; }
            set { py0 = value; }
        }

        private string typeId0;
        public string typeId {
            get { return typeId0; }
            set { typeId0 = value; }
        }

        private string typeName0;
        public string typeName {
            get { return typeName0; }
            set { typeName0 = value; }
        }

        private List<string> userList0;
        public List<string> userList {
            get { return userList0; }
            set { userList0 = value; }
        }

        private ImgDirection imgDirection0;
        public ImgDirection imgDirection {
            get { return imgDirection0; }
            set { imgDirection0 = value; }
        }

        private RewardType nOperate0;
        public RewardType nOperate {
            get { return nOperate0; }
            set { nOperate0 = value; }
        }
    }
}
