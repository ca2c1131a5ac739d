/*
 * Looks up two values in a SQL Server database. The connection comes from the "Baza" connection
 * string, with its server replaced by the SQL server name given to the constructor. Each public
 * method passes one single-parameter query and a row mapper to PobierzWiersz. PobierzWiersz opens
 * its own connection on every call and returns the mapped first row, or null when there is none.
 */
using System;
using System.Configuration;
using System.Data.SqlClient;

namespace PELSANIA.WAPRO.WAPROStart.Klasy
{
    /// <summary>
    /// Zapytania do bazy SQL Server
    /// </summary>
    public class SqlLogic
    {
        private string NazwaServeraExeConfig { get; }
        private string ConnectionString { get; }

        public SqlLogic(string nazwaServeraExeConfig, string nazwaServeraSql)
        {
            NazwaServeraExeConfig = nazwaServeraExeConfig;
            // Only the server changes; the database, credentials and other settings stay as in
            // "Baza". A missing "Baza" entry makes this throw.
            ConnectionString = new SqlConnectionStringBuilder(ConfigurationManager.ConnectionStrings["Baza"].ConnectionString)
            {
                DataSource = nazwaServeraSql
            }.ConnectionString;
        }

        /// <summary>
        /// Ścieżka aplikacji dla serwera z pliku konfiguracyjnego; null, gdy jej brak
        /// </summary>
        public string PobierzSciezkeAplikacji()
        {
            // A NULL SciezkaAplikacji becomes null through as, the same result as when no server
            // row matches.
            return PobierzWiersz("SELECT SciezkaAplikacji FROM Serwery WHERE NazwaSerwera = @NazwaSerwera",
                "@NazwaSerwera", NazwaServeraExeConfig, czytnik => czytnik[0] as string);
        }

        /// <summary>
        /// Komunikat dla bieżącego użytkownika; null, gdy go brak
        /// </summary>
        public KomunikatUzytkownika PobierzKomunikatUzytkownika()
        {
            // A NULL BlokujStartAplikacji makes Convert.ToBoolean throw, while a NULL Tresc just
            // gives null text.
            return PobierzWiersz("SELECT Tresc, BlokujStartAplikacji FROM KomunikatyUzytkownikow WHERE UserName = @UserName",
                "@UserName", new UserContext().UserName, czytnik => new KomunikatUzytkownika
                {
                    Tresc = czytnik[0] as string,
                    BlokujStartAplikacji = Convert.ToBoolean(czytnik[1])
                });
        }

        /// <summary>
        /// Pierwszy wiersz zapytania z jednym parametrem; null, gdy brak wierszy
        /// </summary>
        private T PobierzWiersz<T>(string zapytanie, string nazwaParametru, string wartosc, Func<SqlDataReader, T> odczyt) where T : class
        {
            using (var polaczenie = new SqlConnection(ConnectionString))
            using (var polecenie = new SqlCommand(zapytanie, polaczenie))
            {
                polecenie.Parameters.AddWithValue(nazwaParametru, wartosc);
                polaczenie.Open();
                using (var czytnik = polecenie.ExecuteReader())
                {
                    return czytnik.Read() ? odczyt(czytnik) : null;
                }
            }
        }
    }
}
