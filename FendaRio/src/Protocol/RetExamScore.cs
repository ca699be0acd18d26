/*
 * Reply shape for question scores. Per-student answers and vote results are nested under data,
 * mirroring the JSON.
 */
using System.Collections.Generic;

namespace FendaRio.Protocol
{
    public class RetExamScore : ReceiveBase
    {
        public ExamScoreItem data { get; set; }
    }

    /* 试题批改成绩项目 */
    public class ExamScoreItem
    {
        /// <summary>
        /// Score, duration and the counts are kept as strings, so callers must parse them before
        /// doing arithmetic or comparisons.
        /// </summary>
        public string score { get; set; }
        public string id { get; set; }
        public string duration { get; set; }
        public string good { get; set; }
        public string bad { get; set; }
        public string classid { get; set; }
        public string ispush { get; set; }
        public string status { get; set; }
        public string usertotal { get; set; }
        public string submitcount { get; set; }
        public string quesType { get; set; }
        public List<StudentAnsItem> list { get; set; }
        /// <summary>
        /// Vote results: a title and its questions, where each question lists its options with
        /// their counts.
        /// </summary>
        public Vote votelist { get; set; }

        public class StudentAnsItem
        {
            public string id { get; set; }
            public string type { get; set; }
            public string rid { get; set; }
            public string ansId { get; set; }
            public string ext { get; set; }
            public string status { get; set; }
            public string nicename { get; set; }
            public string uid { get; set; }
            public string score { get; set; }
            public string duration { get; set; }
            /// <summary>
            /// Index is the only integer in an answer entry; every other value is kept as a string.
            /// </summary>
            public int index { get; set; }
        }

        public class Vote
        {
            public string title { get; set; }
            public List<Que> ques { get; set; }

            public class Que 
            {
                public string ask { get; set; }
                public string key { get; set; }
                public List<Item> items { get; set; }

                public class Item
                {
                    public string key { get; set; }
                    public string txt { get; set; }
                    /// <summary>
                    /// The count is kept as a string, like the other vote values.
                    /// </summary>
                    public string count { get; set; }
                }
            }
        }
    }
}
