/*
 * Wraps OSSDownLoader. Progress reports pass straight through, both failure callbacks go to one
 * handler that logs the error and deletes the local file, and finish is called once GetFileFromOSS
 * returns. The two failure messages differ only in their prefix, so the log shows which callback
 * fired.
 */
using System;
using System.IO;

namespace FendaRio.Common
{
    /// <summary>
    /// 下载OSS资源，完成（或失败）后回调；失败记入日志，并删去没下完的文件
    /// </summary>
    public class OSSManager
    {
        public delegate void FinishCallback();

        public static void GetFileFromOSS(string bucket, string key, string strLocalSavePath,
            OSSDownLoader.streamProgressCallback callback, FinishCallback finish)
        {
            OSSDownLoader.GetFileFromOSS(bucket, key, strLocalSavePath, callback,
                ex => Failed(strLocalSavePath, "OSS下载失败：" + key, ex), ex => Failed(strLocalSavePath, "下载失败：" + key, ex));
            finish();
        }

        /// <summary>
        /// 不留半截文件，免得完成回调把它当作下载好的文件
        /// </summary>
        private static void Failed(string strLocalSavePath, string message, Exception ex)
        {
            logHelper.Error(typeof(OSSManager), message, ex);
            File.Delete(strLocalSavePath);
        }
    }
}
