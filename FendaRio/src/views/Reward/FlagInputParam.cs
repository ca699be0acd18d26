/*
 * Carries the inputs for placing a reward flag. These are a student view model, the px and py
 * values, the reward type id and name, a list of user strings, an image direction, and the reward
 * operation.
 */
using FendaRio.ViewModel;
using System.Collections.Generic;

namespace FendaRio.views.Reward {
    /// <summary>
    /// Each property is a bare get and set over its private field with no checks, so nulls and
    /// shared list references pass through unchanged.
    /// </summary>
    public class FlagInputParam {
        private StudentInfoViewModel m_vm;
        public StudentInfoViewModel vm {
            get { return m_vm; }
            set { m_vm = value; }
        }

        private double m_px;
        public double px {
            get { return m_px; }
            set { m_px = value; }
        }

        private double m_py;
        public double py {
            get { return m_py; }
            set { m_py = value; }
        }

        private string m_typeId;
        public string typeId {
            get { return m_typeId; }
            set { m_typeId = value; }
        }

        private string m_typeName;
        public string typeName {
            get { return m_typeName; }
            set { m_typeName = value; }
        }

        private List<string> m_userList;
        public List<string> userList {
            get { return m_userList; }
            set { m_userList = value; }
        }

        private ImgDirection m_imgDirection;
        public ImgDirection imgDirection {
            get { return m_imgDirection; }
            set { m_imgDirection = value; }
        }

        private RewardType m_nOperate;
        public RewardType nOperate {
            get { return m_nOperate; }
            set { m_nOperate = value; }
        }
    }
}
