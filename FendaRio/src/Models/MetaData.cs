/*
 * Caches recognized exam results in memory. MetaData pairs a RetExamScore with the index of the
 * question being explained, clamped to the score list, and globalExamData keeps MetaData objects
 * in a static string-keyed dictionary shared across the process.
 */
using FendaRio.Protocol;
using System;
using System.Collections.Generic;
using System.Linq;

namespace FendaRio.Models
{
    /// <summary>
    /// 试卷识别内容缓存类
    /// </summary>
    public class MetaData
    {
        private RetExamScore examScore;

        public RetExamScore g_ExamScore
        {
            get { return examScore; }
            set { examScore = value; }
        }

        /// <summary>
        /// 保存当前精讲题目顺序
        /// </summary>
        private int currentIndex = 0xfffffff;

        /// <summary>
        /// 保存当前精讲题目顺序
        /// </summary>
        public int CurrentIndex
        {
            get { return currentIndex;  }
            set {
                // 0xfffffff is stored as-is without clamping. Other values are clamped, e.g. with
                // 5 items, 7 becomes 4 and -2 becomes 0. An empty list turns any non-negative
                // value into -1, and with no score set any non-negative value is kept.
                if (value == 0xfffffff)
                {
                    currentIndex = value;
                }
                else
                {
                    if (value < 0)
                        currentIndex = 0;
                    else if (g_ExamScore!=null&&value >= g_ExamScore.data.list.Count)
                        currentIndex = g_ExamScore.data.list.Count - 1;
                    else
                        currentIndex = value;
                }
               }
        }

        /// <summary>
        /// 试卷缓存
        /// </summary>
        /// <param name="e"></param>
        /// <param name="index"></param>
        public MetaData(RetExamScore e, int index)
        {
            // The score is assigned first so that the CurrentIndex setter clamps against its list.
            this.g_ExamScore = e;
            this.CurrentIndex = index;
        }

    }


    /// <summary>
    /// 全局缓存
    /// </summary>
    public class globalExamData
    {

        /// <summary>
        /// 试卷校验功能缓存
        /// </summary>
        static Dictionary<string, MetaData> map = new Dictionary<string, MetaData>();

        /// <summary>
        /// 缓存读取
        /// </summary>
        /// <param name="key"></param>
        /// <returns></returns>
        public static MetaData GetData(string key)
        {
            // A missing key gives null rather than throwing; SetData replaces any existing entry
            // for the same key.
            if (map.ContainsKey(key))
                return map[key];
            else
                return null;
        }

        /// <summary>
        /// 缓存设置
        /// </summary>
        /// <param name="key"></param>
        /// <param name="value"></param>
        public static void SetData(string key, MetaData value)
        {
            map[key] = value;
        }
    }
}
