namespace Torvoza.Common.Dal
{
    using System;

    public class Log
    {
        public static readonly Log Instance = new Log();

        private Log()
        {
        }

        /// <summary>
        /// Saves the source, the exception's message and the time as a row of KS2_Log. A log
        /// that cannot be written is dropped, so that logging never breaks its caller.
        /// </summary>
        public void SaveLog(string source, Exception exception)
        {
            try
            {
                Commons.Execute("INSERT INTO KS2_Log (Source, Message, LogTime) VALUES (@p0, @p1, @p2)",
                    source, exception.Message, DateTime.Now);
            }
            catch (Exception)
            {
            }
        }
    }
}
