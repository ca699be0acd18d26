/*
 * Plain data holder for one resource of a course package. Every field is kept as a string, so
 * status and type values are text codes such as "0" and "1", not numbers.
 */
namespace FendaRio.Models
{
    /// <summary>
    /// 课程包里的一个资源（课件、音视频、链接、习题）
    /// </summary>
    public class ClassPackageModel
    {
        public string ID { get; set; }
        public string Key { get; set; }
        /// <summary>
        /// 发布后的作答ID
        /// </summary>
        public string AnsID { get; set; }
        public string Type { get; set; }
        /// <summary>
        /// "0"未发布，"1"进行中，"2"及以上已收取
        /// </summary>
        public string Status { get; set; }
        public string Biz { get; set; }
        public string Url { get; set; }
        public string Name { get; set; }
        public string Thumbnail { get; set; }
        public string ThumbnailSavePath { get; set; }
        /// <summary>
        /// Absolute file path. VideoControl builds its media URI from it and skips loading the
        /// video when it is null.
        /// </summary>
        public string LocalPath { get; set; }
        public string StatusID { get; set; }
        public string ClassbagID { get; set; }
        /// <summary>
        /// "0"平板课程，"1"纸笔课程
        /// </summary>
        public string PackType { get; set; }
    }
}
