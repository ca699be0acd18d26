/*
 * Downloads one object from Aliyun OSS to a local file. Credentials are decrypted from application
 * settings, the SDK's transfer-progress event is forwarded to the caller's delegate, and the
 * response stream is copied to disk in chunks. Errors inside the try are reported through two
 * callbacks instead of being rethrown: OssException goes to one, any other exception to the other.
 */
using Aliyun.OSS;
using Aliyun.OSS.Common;
using Aliyun.OSS.Util;
using System;
using System.IO;

namespace FendaRio.Common
{
    public class OSSDownLoader
    {
        /// <summary>
        /// 从oss下载文件
        /// </summary>
        /// <param name="bucket">containerName</param>
        /// <param name="objcet">objectname</param>
        /// <param name="strLocalSavePath"> localLocation</param>
        /// <param name="callback"></param>
        /// <param name="OSSException"></param>
        /// <param name="NormalException"></param>
        public static void GetFileFromOSS(string bucket, string objcet, string strLocalSavePath,
            streamProgressCallback callback, OSSExceptionCallback OSSException, NormalExceptionCallback NormalException)
        {
            var endpoint = Properties.Settings.Default.oss;
            var pass = "DES_KEY_PLACEHOLDER";
            // The key ID and secret are stored encrypted in settings and decrypted with
            // DESSecurity; this step and the client construction sit outside the try, so errors
            // here reach the caller directly.
            var accessKeyId = DESSecurity.DESDecrypt(Properties.Settings.Default.OSSkey, pass);
            var accessKeySecret = DESSecurity.DESDecrypt(Properties.Settings.Default.OSSsecret, pass);
            var bucketName = bucket;
            var objectName = objcet;
            var localFileName = strLocalSavePath;
            var client = new OssClient(endpoint, accessKeyId, accessKeySecret);
            try
            {
                GetObjectRequest getObjectRequest = new GetObjectRequest(bucketName, objectName);
                // Progress reaches the caller's delegate as the SDK raises StreamTransferProgress
                // during the transfer.
                getObjectRequest.StreamTransferProgress += new EventHandler<StreamTransferProgressArgs>(callback.Invoke);
                var ossObject = client.GetObject(getObjectRequest);
                using (var requestStream = ossObject.Content)
                {
                    // FileMode.Create overwrites any existing file at the path; the loop stops
                    // once Read returns 0 at end of stream.
                    using (var fs = File.Open(localFileName, FileMode.Create))
                    {
                        int length = 4 * 1024;
                        var buf = new byte[length];
                        do
                        {
                            length = requestStream.Read(buf, 0, length);
                            fs.Write(buf, 0, length);
                        } while (length != 0);
                    }
                }
                Console.WriteLine("Get object:{0} succeeded", objectName);
            }
            catch (OssException ex)
            {
                // OssException is caught before the general handler, so service errors log their
                // error code, request ID and host ID before going to the OSS callback.
                Console.WriteLine("Failed with error code: {0}; Error info: {1}. \nRequestID:{2}\tHostID:{3}",
                    ex.ErrorCode, ex.Message, ex.RequestId, ex.HostId);
                OSSException(ex);
            }
            catch (Exception ex)
            {
                Console.WriteLine("Failed with error info: {0}", ex.Message);
                NormalException(ex);
            }
        }
        public delegate void OSSExceptionCallback(OssException ex);
        public delegate void NormalExceptionCallback(Exception ex);
        public delegate void streamProgressCallback(object sender, StreamTransferProgressArgs args);
    }
}
