using System;
using System.Configuration;

namespace PELSANIA.WAPRO.WAPROStart.Klasy
{
    /// <summary>
    /// Metody pomocnicze
    /// </summary>
    public class Utils
    {
        /// <summary>
        /// Odczyt nazw serwerów z pliku konfiguracyjnego XML; brak klucza daje pusty tekst
        /// </summary>
        public void SprawdzTrybWaproOnline(out string nazwaServeraExeConfig, out string nazwaServeraSql)
        {
            nazwaServeraExeConfig = ConfigurationManager.AppSettings["NazwaSerwera"] ?? "";
            nazwaServeraSql = ConfigurationManager.AppSettings["NazwaSerweraSql"] ?? "";
        }

        /// <summary>
        /// Folder Common Files programów 32-bitowych
        /// </summary>
        public string ZwrocSciezkeDoCommonFiles()
        {
            return Environment.GetEnvironmentVariable("CommonProgramFiles(x86)");
        }
    }
}
