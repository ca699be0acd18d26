/*
 * Builds and caches per-question paper-and-pen results. Building from an exam score response wraps
 * each student answer in a StudentItem, keeps the items in response order, and also places each
 * one into one of five score bands. An optional index picks the student being viewed, clamped to
 * the list. GlobalPaperPenData stores these objects in a static dictionary by question key and
 * returns null for unknown keys.
 */
using FendaRio.Protocol;
using System.Collections.Generic;

namespace FendaRio.Common
{
    /// <summary>
    /// 纸笔题目结果缓存：成绩、学生顺序和当前查看的学生
    /// </summary>
    public class PaperPenMetaData
    {
        public RetExamScore raw_data { get; set; }

        public List<StudentItem> listStudents { get; set; }

        /// <summary>
        /// 按成绩分组：100分、80分以上、60分以上、60分以下、0分，对应奖励的小红旗数量6、4、2、1、0
        /// </summary>
        public List<StudentItem>[] groupStudent { get; set; }

        public PAGE_TYPE PageType { get; set; }

        public int TotalStudentNum { get; set; }

        /// <summary>
        /// 已提交笔迹的学生
        /// </summary>
        public HashSet<string> SubmitPointNumSet { get; set; }

        /// <summary>
        /// This starting value is the "no student chosen" marker, and the setter stores it
        /// unchanged.
        /// </summary>
        private int currentIndex = 0xfffffff;

        /// <summary>
        /// 当前查看的学生，范围外的值收到列表范围内
        /// </summary>
        public int CurrentIndex
        {
            get { return currentIndex; }
            set
            {
                // Rules: the marker is stored as is; marker plus one while at the marker gives 0;
                // negatives give 0; values past the end give the last index. For example, with 5
                // students, setting 9 gives 4. With an empty list, any non-negative value other
                // than the marker gives -1.
                if (value == 0xfffffff)
                    currentIndex = value;
                else if (currentIndex == 0xfffffff && value == 0xfffffff + 1)
                    currentIndex = 0;
                else if (value < 0)
                    currentIndex = 0;
                else if (value >= listStudents.Count)
                    currentIndex = listStudents.Count - 1;
                else
                    currentIndex = value;
            }
        }

        public PaperPenMetaData()
        {
            listStudents = new List<StudentItem>();
            groupStudent = new List<StudentItem>[] { new List<StudentItem>(), new List<StudentItem>(), new List<StudentItem>(), new List<StudentItem>(), new List<StudentItem>() };
            SubmitPointNumSet = new HashSet<string>();
        }

        public PaperPenMetaData(RetExamScore e) : this()
        {
            raw_data = e;
            // e.data.list must not be null.
            foreach (ExamScoreItem.StudentAnsItem ans in e.data.list)
            {
                StudentItem item = new StudentItem { scoreInfo = ans };
                listStudents.Add(item);
                double score;
                double.TryParse(ans.score, out score);
                // A score of 100 or more goes to band 0, 80 to under 100 to band 1, 60 to under 80
                // to band 2, above 0 to band 3, and anything else to band 4. For example, "85.5"
                // lands in band 1. A score that fails to parse becomes 0 and lands in band 4.
                int group = score >= 100 ? 0 : score >= 80 ? 1 : score >= 60 ? 2 : score > 0 ? 3 : 4;
                groupStudent[group].Add(item);
            }
        }

        public PaperPenMetaData(RetExamScore e, int index) : this(e)
        {
            // The index goes through the CurrentIndex setter, so it is clamped just like any later
            // change.
            CurrentIndex = index;
        }
    }

    public class StudentItem
    {
        public ExamScoreItem.StudentAnsItem scoreInfo { get; set; }
    }

    /// <summary>
    /// 纸笔结果全局缓存，按题目ID保存
    /// </summary>
    public class GlobalPaperPenData
    {
        static Dictionary<string, PaperPenMetaData> map = new Dictionary<string, PaperPenMetaData>();

        public static PaperPenMetaData GetData(string key)
        {
            if (map.ContainsKey(key))
                return map[key];
            else
                return null;
        }

        public static void SetData(string key, PaperPenMetaData value)
        {
            map[key] = value;
        }

        public static void Reset(string key)
        {
            map.Remove(key);
        }
    }
}
