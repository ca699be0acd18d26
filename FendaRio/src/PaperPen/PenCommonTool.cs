using quarora;

namespace FendaRio.PaperPen
{
    public class PenCommonTool
    {
        /// <summary>
        /// 为学生换一张新的识别纸张（"AnsID:uid"）；选择题按英文字母识别，其余按中文
        /// </summary>
        public static void ClearNote(string ansId, string uid, bool bChoiceType)
        {
            RegObjTool.CreateRegObj(ansId + ":" + uid, bChoiceType ? eLanguage.lan_en_US : eLanguage.lan_zh_CN);
        }
    }
}
