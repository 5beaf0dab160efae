// Stand-in for JKPILOG, the maker's logging library: writes one line per entry (time, level and
// message, joined by comma or tab) to a .log or .csv file under Path. Thread-safe, and it never
// throws to its caller.
using System;
using System.IO;

namespace JKPILOG
{
    /// <summary>Log levels. The callers use several spellings of each level; they share its value.</summary>
    public enum LogLevel
    {
        Trace = 0, TRACE = Trace, STACKTRACE = Trace,
        Debug = 1, DEBUG = Debug,
        Information = 2, INFORMATION = Information, Infomation = Information, Info = Information, INFO = Information,
        Warning = 3, WARN = Warning, Warn = Warning,
        Error = 4, ERROR = Error,
        Critical = 5, FATAL = Critical, Fatal = Critical,
        None = 6,
    }

    public enum JkFileType { Log, Csv }

    public enum JkSeparationType { Comma, Tab }

    public class JKPILogging
    {
        private static readonly string[] LevelNames = { "Trace", "Debug", "Information", "Warning", "Error", "Critical" };
        private readonly object _lock = new object();
        private string? _file;

        public LogLevel LogLevel { get; set; } = LogLevel.Information;
        public JkFileType Filetype { get; set; } = JkFileType.Log;
        public string AssemblyName { get; set; } = "";
        public int KeepDay { get; set; }
        public JkSeparationType Separation { get; set; } = JkSeparationType.Comma;
        public string Path { get; set; } = "";

        /// <summary>Creates the folder, deletes files older than KeepDay days and opens today's file.</summary>
        public void StartLogging()
        {
            lock (_lock)
            {
                try
                {
                    Directory.CreateDirectory(Path);
                    if (KeepDay > 0)
                    {
                        DateTime limit = DateTime.Now.AddDays(-KeepDay);
                        foreach (string old in Directory.GetFiles(Path, AssemblyName + "_*.*"))
                        {
                            if (File.GetLastWriteTime(old) < limit)
                            {
                                File.Delete(old);
                            }
                        }
                    }
                    string ext = Filetype == JkFileType.Csv ? ".csv" : ".log";
                    _file = System.IO.Path.Combine(Path, AssemblyName + "_" + DateTime.Now.ToString("yyyyMMdd") + ext);
                }
                catch (Exception)
                {
                    _file = null;
                }
            }
        }

        public void OutputLog(LogLevel level, string? message)
        {
            if (level == LogLevel.None || LogLevel == LogLevel.None || level < LogLevel)
            {
                return;
            }
            string sep = Separation == JkSeparationType.Tab ? "\t" : ",";
            string line = DateTime.Now.ToString("yyyy/MM/dd HH:mm:ss.fff") + sep + LevelNames[(int)level] + sep + (message ?? "");
            lock (_lock)
            {
                try
                {
                    if (_file != null)
                    {
                        File.AppendAllText(_file, line + Environment.NewLine);
                    }
                }
                catch (Exception)
                {
                }
            }
        }

        public void EndLogging(string message)
        {
            OutputLog(LogLevel.Information, message);
            lock (_lock)
            {
                _file = null;
            }
        }
    }
}
