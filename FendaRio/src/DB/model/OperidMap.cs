namespace FendaRio.DB.model
{
    public enum OperidMap
    {
        /// <summary>
        /// 班级第一次使用
        /// </summary>
        COURSE_FIRST_USE = 1,
        /// <summary>
        /// 班级背景设置
        /// </summary>
        COURSE_BG_SETTING = 2,
    }
}
