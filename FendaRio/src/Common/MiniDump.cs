/*
 * Writes a dump of the current process to a file through dbghelp's MiniDumpWriteDump, creating the
 * target folder first. Any managed exception is logged and reported as false. Otherwise the native
 * call's own success flag is returned.
 */
using System;
using System.Diagnostics;
using System.IO;
using System.Runtime.InteropServices;

namespace FendaRio.Common
{
    /// <summary>
    /// 程序异常时写dump文件
    /// </summary>
    public class MiniDump
    {
        /// <summary>
        /// Only the Normal dump type is defined, and its value is passed unchanged as the native
        /// dumpType argument.
        /// </summary>
        public enum Option : uint
        {
            Normal = 0x00000000,
        }

        [DllImport("dbghelp.dll", SetLastError = true)]
        private static extern bool MiniDumpWriteDump(IntPtr hProcess, uint processId, IntPtr hFile, uint dumpType, IntPtr exceptionParam, IntPtr userStreamParam, IntPtr callbackParam);

        public static bool TryDump(string path, Option opt)
        {
            try
            {
                Directory.CreateDirectory(Path.GetDirectoryName(path));
                // FileMode.Create replaces an existing dump at the same path. The native write
                // happens inside the using block so the file handle is still open while the dump
                // is written.
                using (FileStream fs = new FileStream(path, FileMode.Create, FileAccess.ReadWrite, FileShare.Write))
                {
                    Process process = Process.GetCurrentProcess();
                    return MiniDumpWriteDump(process.Handle, (uint)process.Id, fs.SafeFileHandle.DangerousGetHandle(), (uint)opt, IntPtr.Zero, IntPtr.Zero, IntPtr.Zero);
                }
            }
            catch (Exception ex)
            {
                logHelper.Error(typeof(MiniDump), "写dump失败", ex);
                return false;
            }
        }
    }
}
