/*
 * Sorts student uids into score-band lists and checks whether every chosen student has already
 * reached their award limit. GetRewardList fills a dictionary keyed by rank flags, and IsOverLimit
 * reads that dictionary and looks up each uid's view model through StuInfoViewModelMana.
 */
using FendaRio.ViewModel;
using System.Collections.Generic;
namespace FendaRio.Common
{
    public class RewardTool
    {
        /// <summary>
        /// 点赞统计校验功能功能
        /// </summary>
        /// <param name="md"></param>
        /// <param name="flagList"></param>

        public static void GetRewardList(PaperPenMetaData md, ref Dictionary<int, List<string>> flagList)
        {
            if (md == null)
                return;
            List<string> fullScoreCollection = new List<string>();
            List<string> above80Collection = new List<string>();
            List<string> above60Collection = new List<string>();
            List<string> below60Collection = new List<string>();
            List<string> zeroScoreCollection = new List<string>();
            // groupStudent is read by position: entries 0 to 3 map to ranks A to D. A student is
            // listed by scoreInfo.uid, and null students are skipped.
            for (int i = 0; i < md.groupStudent.Length; i++)
            {
                List<StudentItem> tmpList = md.groupStudent[i];
                foreach (StudentItem currentStudentItem in tmpList)
                {
                    if(currentStudentItem==null)
                    {
                        continue;
                    }
                    if (i == 0)
                    {
                        fullScoreCollection.Add(currentStudentItem.scoreInfo.uid);
                    }
                    else if (i == 1)
                    {
                        above80Collection.Add(currentStudentItem.scoreInfo.uid);
                    }
                    else if (i == 2)
                    {
                        above60Collection.Add(currentStudentItem.scoreInfo.uid);
                    }
                    else if (i == 3)
                    {
                        below60Collection.Add(currentStudentItem.scoreInfo.uid);
                    }
                    else if (i == 4)
                    {
                        zeroScoreCollection.Add(currentStudentItem.scoreInfo.uid);
                    }
                }
                // Dictionary.Add throws if the key already exists, so flagList must not already
                // hold these rank keys. Each band is added after its list is filled, and the
                // dictionary keeps that same list object.
                if (i == 0)
                {
                    flagList.Add((int)RankFlagNum.ARank, fullScoreCollection);
                }
                else if (i == 1)
                {
                    flagList.Add((int)RankFlagNum.BRank, above80Collection);
                }
                else if (i == 2)
                {
                    flagList.Add((int)RankFlagNum.CRank, above60Collection);
                }
                else if (i == 3)
                {
                    flagList.Add((int)RankFlagNum.DRank, below60Collection);
                }
            }
            // Bands with no students are removed, so the caller only sees ranks that have uids. If
            // groupStudent has fewer than four entries, the missing ranks were never added, and
            // Remove on an absent key does nothing.
            if (fullScoreCollection.Count == 0)
            {
                flagList.Remove((int)RankFlagNum.ARank);
            }
            if (above80Collection.Count == 0)
            {
                flagList.Remove((int)RankFlagNum.BRank);
            }
            if (above60Collection.Count == 0)
            {
                flagList.Remove((int)RankFlagNum.CRank);
            }
            if (below60Collection.Count == 0)
            {
                flagList.Remove((int)RankFlagNum.DRank);
            }
        }

        /// <summary>
        /// 赞上限校验功能
        /// </summary>
        /// <param name="flagList"></param>
        /// <returns></returns>
        public static bool IsOverLimit(Dictionary<int, List<string>> flagList)
        {
            bool result = false;
            int totalCount = 0;
            int limitedCount = 0;
            // The result is true when the count of students at or over their limit reaches the
            // total count of listed uids.
            foreach (KeyValuePair<int, List<string>> currentItem in flagList)
            {
                int praiseCount = currentItem.Key;
                List<string> tmpList = currentItem.Value;
                totalCount += tmpList.Count;
                for (int j = 0; j < tmpList.Count; j++)
                {
                    string currentUserId = tmpList[j];
                    // A uid with no view model counts toward the total but never toward the
                    // limited count, so one such uid keeps the result false.
                    StudentInfoViewModel tmpStudentInfoViewModel = StuInfoViewModelMana.GetStuVm(currentUserId);
                    if (tmpStudentInfoViewModel != null)
                    {
                        // int.Parse throws on non-numeric text, and nothing here catches it.
                        // Example: three students with Awarded/MaxAward of "5"/"5", "5"/"5" and
                        // "2"/"5" give 2 limited out of 3, so the result is false.
                        int currentSelectedValue = int.Parse(tmpStudentInfoViewModel.Awarded);
                        int currentMaxValue = int.Parse(tmpStudentInfoViewModel.MaxAward);
                        if (currentSelectedValue >= currentMaxValue)
                        {
                            limitedCount++;
                        }
                    }
                }
            }
            // An empty dictionary gives 0 >= 0, so the result is true.
            if (limitedCount >= totalCount)//如果所有的选中学生都达到赞的上限
            {
                result = true;
            }
            return result;
        }
    }
}
