/*
 * Holds one level of class data: each property wraps a private field without checks, and every
 * value is a string except list.
 */
using FendaRio.Common;
using System.Collections.Generic;
using ListLevel = FendaRio.Protocol.RetBeginClass.DataLevel.ListLevel;

namespace FendaRio.Protocol
{
    public class DataLevel
    {
        /// <summary>
        /// The item type comes from the alias above: ListLevel nested inside
        /// RetBeginClass.DataLevel, a different class from this top-level DataLevel. The property
        /// hands out the stored list itself, which stays null until set.
        /// </summary>
        private List<ListLevel> m_list;
        public List<ListLevel> list { get => m_list; set => m_list = value; }
        private string m_index;
        public string index { get => m_index; set => m_index = value; }
        private string m_title;
        public string title { get => m_title; set => m_title = value; }
        private string m_classBag;
        public string classBag { get => m_classBag; set => m_classBag = value; }
        private string m_classId;
        public string classId { get => m_classId; set => m_classId = value; }
        private string m_lessonStatus;
        public string lessonStatus { get => m_lessonStatus; set => m_lessonStatus = value; }
        private string m_hasStarted;
        public string hasStarted { get => m_hasStarted; set => m_hasStarted = value; }
        private string m_bagId;
        public string bagId { get => m_bagId; set => m_bagId = value; }
        private string m_lockscreen;
        public string lockscreen { get => m_lockscreen; set => m_lockscreen = value; }
        private string m_netControl;
        public string netControl { get => m_netControl; set => m_netControl = value; }
    }
}
