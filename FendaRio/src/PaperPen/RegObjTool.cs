using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using FendaRio.Common;
using quarora;

namespace FendaRio.PaperPen
{
    /// <summary>
    /// 每个学生一个笔迹识别对象（云端的一张纸），按"AnsID:uid"保存。
    /// 建立时登录识别云并新建纸张（CreateNote，得到note_key），提交时追加该学生的笔迹并启动识别。
    /// 提交答案时把note_key一起交给服务端。
    /// </summary>
    internal class RegObjTool
    {
        /// <summary>
        /// 识别云的账号和密钥，开课前由配置（config.ini [cloud]）设置；云地址是RbtCloud.TRAILS_URL、host_url
        /// </summary>
        public static string UserId = "";
        public static string UserSecret = "";

        private static Dictionary<string, RegObj> regObjs = new Dictionary<string, RegObj>();

        /// <summary>
        /// 为学生新建识别对象，替换原有的；登录和新建纸张在后台进行
        /// </summary>
        public static void CreateRegObj(string key, eLanguage language)
        {
            RegObj obj = new RegObj(key);
            obj.Created = Task.Run(() =>
            {
                obj.Cloud.GetAppKey(UserId, UserSecret, 0);
                obj.Cloud.CreateNote(0, (int)language);
            });
            lock (regObjs)
            {
                regObjs[key] = obj;
            }
        }

        /// <summary>
        /// 学生的识别对象，未建立时为null
        /// </summary>
        public static RegObj GetRegObj(string key)
        {
            lock (regObjs)
            {
                RegObj obj;
                regObjs.TryGetValue(key, out obj);
                return obj;
            }
        }

        /// <summary>
        /// 学生这张纸的note_key，没有时为空串
        /// </summary>
        public static string GetNoteKey(string key)
        {
            RegObj obj = GetRegObj(key);
            if (obj == null || obj.Cloud.note_key == null)
                return "";
            return obj.Cloud.note_key;
        }

        /// <summary>
        /// 学生的答案取走了note_key，识别对象的工作结束：不再追加笔迹和识别。
        /// 对象仍保留，重发失败的提交时还能取到同一个note_key。
        /// </summary>
        public static void Work2Free(RegObj obj)
        {
            if (obj == null) return;
            obj.Free = true;
        }

        /// <summary>
        /// 等纸张建好后，把笔迹追加到学生的纸上并启动识别，结果记在RegResultTool
        /// </summary>
        public static void Recog(RegObj obj, List<RobotPoint> points)
        {
            obj.Created.Wait();
            if (obj.Free || string.IsNullOrEmpty(obj.Cloud.note_key))
                return;
            if (points != null && points.Count > 0)
            {
                List<Hf_Pen_Info> list = new List<Hf_Pen_Info>();
                foreach (RobotPoint p in points)
                    list.Add(new Hf_Pen_Info { s = (ushort)p.bPenStatus, x = (ushort)p.bx, y = (ushort)p.by, p = (ushort)p.bPress });
                // 同步追加，识别在追加之后
                obj.Cloud.requestAppendNote(list);
            }
            obj.Cloud.RecogNote();
        }
    }

    /// <summary>
    /// 一个学生的识别对象
    /// </summary>
    internal class RegObj
    {
        public RegObj(string key)
        {
            Key = key;
            Cloud.resultCallback_tEvt += OnResult;
        }

        /// <summary>
        /// "AnsID:uid"
        /// </summary>
        public string Key { get; private set; }

        public RbtCloud Cloud { get; private set; } = new RbtCloud();

        /// <summary>
        /// 登录和新建纸张
        /// </summary>
        public Task Created { get; set; }

        /// <summary>
        /// 已提交，不再识别
        /// </summary>
        public bool Free { get; set; }

        private void OnResult(int key, string data)
        {
            if (key == 14)
            {
                string[] arr = Key.Split(':');
                RegResultTool.Add(arr[0], arr[1], data);
            }
            else if (key == -1)
            {
                logHelper.Error(GetType(), Key + "笔迹识别失败：" + data, null);
            }
        }
    }
}
