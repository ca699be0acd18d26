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
            List<string> goodDogCollection = new List<string>();
            List<string> normalDogCollection = new List<string>();
            List<string> labraDoodleCollection = new List<string>();
            List<string> frenchPoodleCollection = new List<string>();
            List<string> dogFoodCollection = new List<string>();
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
                        goodDogCollection.Add(currentStudentItem.scoreInfo.uid);
                    }
                    else if (i == 1)
                    {
                        normalDogCollection.Add(currentStudentItem.scoreInfo.uid);
                    }
                    else if (i == 2)
                    {
                        labraDoodleCollection.Add(currentStudentItem.scoreInfo.uid);
                    }
                    else if (i == 3)
                    {
                        frenchPoodleCollection.Add(currentStudentItem.scoreInfo.uid);
                    }
                    else if (i == 4)
                    {
                        dogFoodCollection.Add(currentStudentItem.scoreInfo.uid);
                    }
                }
                if (i == 0)
                {
                    flagList.Add(6, goodDogCollection);
                }
                else if (i == 1)
                {
                    flagList.Add(4, normalDogCollection);
                }
                else if (i == 2)
                {
                    flagList.Add(2, labraDoodleCollection);
                }
                else if (i == 3)
                {
                    flagList.Add(1, frenchPoodleCollection);
                }
            }
            // Empty groups are removed again, so afterwards flagList only holds keys whose list
            // has entries. With fewer than four groups the missing keys were never added and
            // Remove does nothing.
            if (goodDogCollection.Count == 0)
            {
                flagList.Remove(6);
            }
            if (normalDogCollection.Count == 0)
            {
                flagList.Remove(4);
            }
            if (labraDoodleCollection.Count == 0)
            {
                flagList.Remove(2);
            }
            if (frenchPoodleCollection.Count == 0)
            {
                flagList.Remove(1);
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
            foreach (KeyValuePair<int, List<string>> currentItem in flagList)
            {
                int praiseCount = currentItem.Key;
                List<string> tmpList = currentItem.Value;
                totalCount += tmpList.Count;
                for (int j = 0; j < tmpList.Count; j++)
                {
                    string currentUserId = tmpList[j];
                    StudentInfoViewModel tmpStudentInfoViewModel = StuInfoViewModelMana.GetStuVm(currentUserId);
                    if (tmpStudentInfoViewModel != null)
                    {
                        int currentSelectedValue = int.Parse(tmpStudentInfoViewModel.Awarded);
                        int currentMaxValue = int.Parse(tmpStudentInfoViewModel.MaxAward);
                        if (currentSelectedValue >= currentMaxValue)
                        {
                            limitedCount++;
                        }
                    }
                }
            }
            if (limitedCount >= totalCount)//如果所有的选中学生都达到赞的上限
            {
                result = true;
            }
            return result;
        }
    }
}
