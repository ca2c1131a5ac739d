namespace PELSANIA.WAPRO.WAPROStart.Klasy
{
    /// <summary>
    /// Komunikat dla użytkownika zapisany w bazie
    /// </summary>
    public class KomunikatUzytkownika
    {
        /// <summary>
        /// Treść komunikatu
        /// </summary>
        public string Tresc { get; set; }

        /// <summary>
        /// Czy komunikat blokuje start aplikacji
        /// </summary>
        public bool BlokujStartAplikacji { get; set; }
    }
}
