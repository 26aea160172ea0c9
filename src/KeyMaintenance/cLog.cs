/*
 * Appends each message as a line to one text file per day, kept in the directory named by the
 * LogDirPath app setting. The directory and the file are created on first use. Errors are printed
 * to the console instead of being thrown to the caller.
 */
using System;
using System.Configuration;
using System.IO;
using System.Net.Mail;

namespace KeyMaintenance
{
    public class cLog
    {
        string sLogDirPath = string.Empty;
        public cLog()
        {
            sLogDirPath = Convert.ToString(System.Configuration.ConfigurationManager.AppSettings["LogDirPath"]);
        }

        public void WriteLogFile(string sMsg)
        {
            string sLogFile = string.Empty;
            try
            {

                if (!Directory.Exists(sLogDirPath))
                {
                    Directory.CreateDirectory(sLogDirPath);
                }

                // The file name is the local date in yyyy-MM-dd form, so messages written on
                // either side of midnight go to different files.
                sLogFile = Path.Combine(sLogDirPath, string.Format("{0:yyyy-MM-dd}.txt", DateTime.Now));
                if (!System.IO.File.Exists(sLogFile))
                {
                    // Create a file to write to.
                    using (StreamWriter sw = System.IO.File.CreateText(sLogFile))
                    {
                        sw.WriteLine(sMsg);
                    }
                }
                else
                {
                    using (StreamWriter sw = System.IO.File.AppendText(sLogFile))
                    {
                        sw.WriteLine(sMsg);
                    }
                }
            }
            catch (Exception ex)
            {
                // Failures such as an empty or unwritable LogDirPath end here, so a logging call
                // does not interrupt the caller's work.
                Console.WriteLine(ex.ToString());
            }
        }       
    }
}
