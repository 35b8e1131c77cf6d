/*
 * Keeps one append-mode writer open on the error log so exceptions can be recorded as they happen.
 * Init opens it, Close releases it, and the opened flag stops either from acting twice. Save and
 * Clear close the log, copy or delete the file, then call Init so logging resumes.
 */
using System;
using System.IO;
using System.Linq;
using System.Windows;
using System.Windows.Forms;
using Obberen.Util;

namespace Obberen
{
    public static class CrashLog
    {
        private static FileStream fs;
        private static StreamWriter sw;
        private static bool opened = false;

        public static void Init()
        {
            if (!opened)
            {
                try
                {
                    // Append creates the file when it is missing and writes at its end otherwise;
                    // ReadWrite sharing lets other handles open the log while this one holds it.
                    fs = new FileStream(Constants.LogLocation, FileMode.Append, FileAccess.Write, FileShare.ReadWrite);
                    // AutoFlush sends each WriteLog entry to the file right away instead of
                    // holding it in the writer's buffer.
                    sw = new StreamWriter(fs)
                    {
                        AutoFlush = true,
                    };
                    opened = true;
                }
                catch (Exception ex)
                {
                    // On failure opened stays false, so a later Init tries again.
                    System.Windows.Forms.MessageBox.Show(ex.Message);
                }
            }
        }

        public static void Close()
        {
            if (opened == true)
            {
                // Disposing the writer also closes the FileStream under it.
                sw.Dispose();
                opened = false;
            }
        }

        public static void Save(string outputFile)
        {
            // The file is flushed and released before it is copied.
            Close();
            try
            {
                File.Copy(Constants.LogLocation, outputFile, true);
                System.Windows.Forms.MessageBox.Show("Log Saved", "", MessageBoxButtons.OK, MessageBoxIcon.Asterisk);
            }
            catch (Exception ex)
            {
                System.Windows.Forms.MessageBox.Show("Unable to save log.\r\n" + ex.Message, "", MessageBoxButtons.OK, MessageBoxIcon.Error);
            }
            Init();
        }

        public static void WriteLog(Exception ex)
        {
            if (sw != null)
            {
                sw.WriteLine("Time: {0}\r\nException: {1}\r\nMessage: {2}\r\nStack Trace:\r\n{3}\r\n",
                    DateTime.Now.ToString(),
                    ex.GetType().Name,
                    ex.Message, ex.StackTrace);
            }
        }

        internal static void Clear()
        {
            Close();
            try
            {
                File.Delete(Constants.LogLocation);
                System.Windows.Forms.MessageBox.Show("Log Cleared", "", MessageBoxButtons.OK, MessageBoxIcon.Asterisk);
            }
            catch(Exception ex)
            {
                System.Windows.Forms.MessageBox.Show("Unable to clear log.\r\n" + ex.Message, "", MessageBoxButtons.OK, MessageBoxIcon.Error);
            }
            // Append mode recreates the log file that was just deleted.
            Init();
        }
    }
}
