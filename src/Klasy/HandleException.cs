using System.Diagnostics;

namespace PELSANIA.WAPRO.WAPROStart.Klasy
{
    /// <summary>
    /// Zapis zdarzeń aplikacji
    /// </summary>
    public class HandleException
    {
        /// <summary>
        /// Zapis wpisu do dziennika zdarzeń Application
        /// </summary>
        public static void SaveToEventLog(string tresc, EventLogEntryType typ)
        {
            EventLog.WriteEntry("WAPRO START", tresc, typ);
        }
    }
}
