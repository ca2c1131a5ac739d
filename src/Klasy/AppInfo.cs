namespace PELSANIA.WAPRO.WAPROStart.Klasy
{
    /// <summary>
    /// Informacje o modułach uruchamianych w trybie WO
    /// </summary>
    public class AppInfo
    {
        /// <summary>
        /// Kody modułów
        /// </summary>
        public enum KodProgramu
        {
            Analizy,
            Aukcje,
            Best,
            Fakir,
            Fakturka,
            Gang,
            Jpk,
            Kaper,
            Konsola,
            Mag,
            Mobile
        }

        /// <summary>
        /// Podfolder i plik EXE modułu, zaczynający się od \, np. \Mag\Mag.exe
        /// </summary>
        public string SubFolderExe(KodProgramu kodProgramu)
        {
            return $@"\{kodProgramu}\{kodProgramu}.exe";
        }
    }
}
