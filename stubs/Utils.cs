// Plain stand-in for the host program's Utils library: only the members the decoder uses.
using System.Collections.Generic;
using System.IO;

namespace Utils
{
    public enum CommunicateWay
    {
        File,
        Serial
    }

    public static class FileUtil
    {
        static HashSet<string> checkedFiles = new HashSet<string>();

        /// <summary>
        /// 文件(全路径及最后写入时间)在本进程中已检查过则返回true,否则记录下来并返回false
        /// </summary>
        public static bool CheckFileHasRead(string path)
        {
            FileInfo file = new FileInfo(path);
            return !checkedFiles.Add(file.FullName + "|" + file.LastWriteTimeUtc.Ticks);
        }
    }
}
