namespace FendaRio.Common
{
    /// <summary>
    /// 下载OSS资源，完成（或失败）后回调；失败记入日志
    /// </summary>
    public class OSSManager
    {
        public delegate void FinishCallback();

        public static void GetFileFromOSS(string bucket, string key, string strLocalSavePath,
            OSSDownLoader.streamProgressCallback callback, FinishCallback finish)
        {
            OSSDownLoader.GetFileFromOSS(bucket, key, strLocalSavePath, callback,
                ex => logHelper.Error(typeof(OSSManager), "OSS下载失败：" + key, ex), ex => logHelper.Error(typeof(OSSManager), "下载失败：" + key, ex));
            finish();
        }
    }
}
