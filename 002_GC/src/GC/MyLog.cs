/*
 * Appends one line per unmatched lookup to a log file in the configured data folder, and creates
 * the file on first use. The split-word overload writes the keyword, the house number when the
 * level is 9, then -- and the level, followed by a newline. The string overload writes the text
 * with --## and then a newline and a tab. Only the string overload catches its errors; the
 * split-word overload lets them reach the caller, where MyGeocodingCS catches them.
 */
using System;
using System.Text;
using System.IO;

namespace GC
{
    /// <summary>
    /// 日志记录
    /// </summary>
    public class MyLog
    {
        /// <summary>
        /// Empty until the first write, then set to the config folder plus the log name for the
        /// rest of the process.
        /// </summary>
        public static string LogFilePath = string.Empty;

        /// <summary>
        /// 日志输出
        /// </summary>
        /// <param name="city"></param>
        /// <param name="mygcsplitword"></param>
        public static void WriteLog(string city, GCSplitWord mygcsplitword)
        {
            FileStream FS = null;
            byte[] MSGByte;
            try
            {
                // 当文件不存在时创建文件
                if (LogFilePath == string.Empty)
                {
                    LogFilePath = Config.GetDataFilePath() + "上海log.txt";
                }
                if (!File.Exists(LogFilePath))
                {
                    File.Create(LogFilePath).Close();
                }
                // FileMode.Append opens the file positioned at its end, so earlier entries are
                // kept.
                FS = new FileStream(LogFilePath, FileMode.Append);
                // For example, keyword K, number 12 and level 9 produce the text K12--9.
                if (mygcsplitword.PointLevel == 9)
                {
                    UTF8Encoding Utf8 = new UTF8Encoding();
                    MSGByte = Utf8.GetBytes(mygcsplitword.KeyWord + mygcsplitword.RdNum + "--" + mygcsplitword.PointLevel);
                }
                else
                {
                     MSGByte = new UTF8Encoding().GetBytes(mygcsplitword.KeyWord + "--" + mygcsplitword.PointLevel);
                }
                FS.Write(MSGByte, 0, MSGByte.Length);
                FS.Flush();
                MSGByte = new UTF8Encoding().GetBytes("\n");
                FS.Write(MSGByte, 0, MSGByte.Length);
                FS.Flush();
                FS.Close();
            }
            finally
            {
                FS = null;
            }
        }

        /// <summary>
        /// 日志输出
        /// </summary>
        /// <param name="city"></param>
        /// <param name="keyword"></param>
        public static void WriteLog(string city, string keyword)
        {
            FileStream FS = null;
            byte[] MSGByte;
            try
            {
                // 当文件不存在时创建文件
                if (LogFilePath == string.Empty)
                {
                    LogFilePath = Config.GetDataFilePath() + "上海log.txt";
                }
                if (!File.Exists(LogFilePath))
                {
                    File.Create(LogFilePath).Close();
                }
                FS = new FileStream(LogFilePath, FileMode.Append);
                MSGByte = new UTF8Encoding().GetBytes(keyword + "--##");
                FS.Write(MSGByte, 0, MSGByte.Length);
                FS.Flush();
                MSGByte = new UTF8Encoding().GetBytes("\n\t");
                FS.Write(MSGByte, 0, MSGByte.Length);
                FS.Flush();
                FS.Close();
            }
            catch
            {
                // Any failure, such as a missing folder, is dropped silently and nothing is
                // logged.
                FS = null;
                MSGByte = null;
            }
        }
    }

}
