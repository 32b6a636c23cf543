// Stand-in for the framework's application context: the log, the T2 connection and the message
// centre subscribers. The back end and the message centre behind them are the stand-ins in
// HSUCF.Service, attached by whoever starts them.
using HSUCF.Communication;
using HSUCF.Service;
using System;
using System.IO;

namespace HSUCF.WPF.Core
{
    public static class UcfContext
    {
        private static readonly object logLock = new object();

        private static string user = string.Empty;

        internal static readonly T2DataHandler t2 = new T2DataHandler();

        /// <summary>
        /// Never null; Connected only while a back end is attached.
        /// </summary>
        public static IT2DataHandler T2
        {
            get { return t2; }
        }

        private static readonly string logPath = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "ucf.log");

        public static void SetUser(string account)
        {
            user = account;
        }

        public static void LogInfo(string text)
        {
            Write("INFO", text);
        }

        public static void LogError(string text)
        {
            Write("ERROR", text);
        }

        public static void LogException(Exception ex)
        {
            Write("ERROR", ex.ToString());
        }

        private static void Write(string level, string text)
        {
            lock (logLock)
            {
                File.AppendAllText(logPath, string.Format("{0:yyyy-MM-dd HH:mm:ss.fff} {1} [{2}] {3}{4}", DateTime.Now, level, user, text, Environment.NewLine));
            }
        }

        /// <summary>
        /// A subscriber connected to the attached message centre.
        /// </summary>
        public static IMC2Subscriber GetSubscriber(string topic, int timeout)
        {
            MessageCentre centre = MessageCentre.Current;
            if (centre == null)
            {
                throw new MC2Exception("no message centre for topic " + topic + " within " + timeout + " ms");
            }
            return new MC2Subscriber(centre);
        }
    }
}
