/*
 * Keeps bindable per-student data, with flag counts stored as strings, and hands out one shared
 * view model per uid. StuInfoViewModelMana caches each instance for the life of the process. Every
 * view that asks for the same uid binds to the same object and sees the same updates.
 */
using GalaSoft.MvvmLight;
using System.Collections.Generic;

namespace FendaRio.ViewModel
{
    /// <summary>
    /// 学生信息和小红旗数量
    /// </summary>
    public class StudentInfoViewModel : ObservableObject
    {
        private string uid;
        private string userid;
        private string username;
        private string avator;
        private string awarded;
        private string maxAward;
        /// <summary>
        /// Starts as "0" rather than null, so the count shows zero before any reward.
        /// </summary>
        private string thisTimeAwarded = "0";
        private string oneTimeAwarded = "0";

        public string Uid { get { return uid; } set { Set(ref uid, value); } }
        public string Userid { get { return userid; } set { Set(ref userid, value); } }
        public string Username { get { return username; } set { Set(ref username, value); } }
        public string Avator { get { return avator; } set { Set(ref avator, value); } }
        /// <summary>
        /// 已获得的小红旗
        /// </summary>
        public string Awarded { get { return awarded; } set { Set(ref awarded, value); } }
        public string MaxAward { get { return maxAward; } set { Set(ref maxAward, value); } }
        /// <summary>
        /// 本节课获得的小红旗
        /// </summary>
        public string ThisTimeAwarded { get { return thisTimeAwarded; } set { Set(ref thisTimeAwarded, value); } }
        /// <summary>
        /// 最近一次奖励的数量
        /// </summary>
        public string OneTimeAwarded { get { return oneTimeAwarded; } set { Set(ref oneTimeAwarded, value); } }
    }

    /// <summary>
    /// 按uid保存学生信息，第一次取时创建
    /// </summary>
    public class StuInfoViewModelMana
    {
        /// <summary>
        /// Static and never pruned: entries live until the process exits, and every access goes
        /// through lock(map).
        /// </summary>
        static Dictionary<string, StudentInfoViewModel> map = new Dictionary<string, StudentInfoViewModel>();

        /// <summary>
        /// A new instance already has Uid set; a null uid makes the dictionary lookup throw
        /// ArgumentNullException.
        /// </summary>
        public static StudentInfoViewModel GetStuVm(string uid)
        {
            lock (map)
            {
                if (!map.ContainsKey(uid))
                    map[uid] = new StudentInfoViewModel { Uid = uid };
                return map[uid];
            }
        }
    }
}
