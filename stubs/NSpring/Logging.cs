// Stand-in for the NSpring logging library (NSpring.Logging), which is not served by any registry:
// a small working file logger with the members the add-ins call (levels, level filter, path and
// format patterns {weekday} {timestamp} {threadid} {levelname} {message}, Open/Close, Log).
using System;
using System.IO;
using System.Threading;

namespace NSpring.Logging
{
    public sealed class Level
    {
        public static readonly Level All = new Level("All", 0);
        public static readonly Level Verbose = new Level("Verbose", 10);
        public static readonly Level Debug = new Level("Debug", 20);
        public static readonly Level Info = new Level("Info", 30);
        public static readonly Level Warning = new Level("Warning", 40);
        public static readonly Level Exception = new Level("Exception", 50);
        public static readonly Level None = new Level("None", int.MaxValue);

        private static readonly Level[] s_levels = { All, Verbose, Debug, Info, Warning, Exception, None };

        private Level(string name, int priority)
        {
            Name = name;
            Priority = priority;
        }

        public string Name { get; private set; }
        public int Priority { get; private set; }

        /// <summary>The level of that name (case-insensitive), or null if there is none.</summary>
        public static Level GetLevel(string name)
        {
            foreach (Level l in s_levels)
                if (string.Equals(l.Name, name == null ? null : name.Trim(), StringComparison.OrdinalIgnoreCase))
                    return l;
            return null;
        }

        public override string ToString()
        {
            return Name;
        }
    }

    public class Logger
    {
        private readonly string m_sPathPattern;
        private readonly string m_sFormatPattern;
        private readonly object m_lock = new object();
        private StreamWriter m_writer;
        private Level m_level = Level.All;

        private Logger(string pathPattern, string formatPattern)
        {
            m_sPathPattern = pathPattern;
            m_sFormatPattern = formatPattern;
        }

        public static Logger CreateFileLogger(string filePathPattern, string formatPattern)
        {
            return new Logger(filePathPattern, formatPattern);
        }

        /// <summary>Messages below this level are dropped; null lets everything through.</summary>
        public Level Level
        {
            get { return m_level; }
            set { m_level = value ?? Level.All; }
        }

        public bool IsExceptionAutoFlushEnabled { get; set; }
        public int AutoFlushInterval { get; set; }
        public bool IsContextEnabled { get; set; }

        /// <summary>The file the path pattern names today.</summary>
        public string FilePath
        {
            get
            {
                string path = m_sPathPattern.Replace("{weekday}", DateTime.Now.DayOfWeek.ToString());
                if (Path.DirectorySeparatorChar != '\\')
                    path = path.Replace('\\', Path.DirectorySeparatorChar);
                return path;
            }
        }

        public void Open()
        {
            lock (m_lock)
            {
                if (m_writer != null)
                    return;
                string path = FilePath;
                string dir = Path.GetDirectoryName(path);
                if (!string.IsNullOrEmpty(dir))
                    Directory.CreateDirectory(dir);
                m_writer = new StreamWriter(new FileStream(path, FileMode.Append, FileAccess.Write, FileShare.ReadWrite));
                m_writer.AutoFlush = true;
            }
        }

        public void Close()
        {
            lock (m_lock)
            {
                if (m_writer != null)
                    m_writer.Dispose();
                m_writer = null;
            }
        }

        public void Log(Level level, object data)
        {
            Log(level, data, null);
        }

        public void Log(Level level, object data, string category)
        {
            if (level == null || level.Priority < m_level.Priority)
                return;
            string message = Convert.ToString(data);
            if (!string.IsNullOrEmpty(category))
                message = category + ": " + message;
            string line = m_sFormatPattern
                .Replace("{timestamp}", DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss.fff"))
                .Replace("{threadid}", Thread.CurrentThread.ManagedThreadId.ToString())
                .Replace("{levelname}", level.Name)
                .Replace("{message}", message);
            lock (m_lock)
            {
                if (m_writer != null)
                    m_writer.WriteLine(line);
            }
        }
    }
}
