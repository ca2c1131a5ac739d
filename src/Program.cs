/*
 * Launches a WAPRO program or opens the WAPRO START window, depending on the command line.
 * SprawdzCzyTrybWO looks for a "WO" argument, reads two server names through Utils, builds
 * SqlLogic and assembles the executable path from the database value plus a subfolder chosen by a
 * program keyword. UruchomAplikacjeWO then may show a user message from the database and starts
 * that executable. The static properties carry this state between the steps, so SprawdzCzyTrybWO
 * must run before UruchomAplikacjeWO. Main opens Form1 only when no program was started and no
 * other instance holds the mutex.
 */
using System;
using System.Diagnostics;
using System.Windows.Forms;
using System.IO;
using PELSANIA.WAPRO.WAPROStart.Klasy;
using System.Threading;

namespace PELSANIA.WAPRO.WAPROStart
{
    class Program
    {
        #region Nagłówki

        /// <summary>
        /// Becomes true only once both server names have been found non-empty, and it is set just
        /// before SqlLogic is created.
        /// </summary>
        private static bool TrybWO { get; set; }
        private static Utils Utils { get; set; }
        private static SqlLogic SqlLogic { get; set; }
        public static Globals Globals { get; set; }
        private static UserContext UserContext { get; set; }
        private static AppInfo AppInfo { get; set; }
        private static KomunikatUzytkownika KomunikatUzytkownika { get; set; }

        /// <summary>
        /// Zdefiniowana wartość domyślna dla uruchamianego pliku WAPRO EXE
        /// </summary>
        private static string SciezkaAplikacjiWO { get; set; }

        /// <summary>
        /// Wartość domyślna dla okna WAPRO.START
        /// Wartość bool jest zmieniana po uruchomieniu aplikacji w trybie WO
        /// </summary>
        private static bool PokazujOknoWaproStart { get; set; }

        #endregion

        /// <summary>
        /// The main entry point for the application.
        /// </summary>
        [STAThread]
        private static void Main()
        {
            Globals = new Globals();
            Utils = new Utils();
            // SqlLogic stays null unless WO mode is confirmed, so code outside the WO path must
            // not use it.
            SqlLogic = null;
            AppInfo = new AppInfo();
            // Starts as true and is cleared only by UruchomAplikacjeWO, which decides whether
            // Form1 opens after the WO attempt.
            PokazujOknoWaproStart = true;
            // sprawdzamy czy aplikacja jest uruchomiona - w razie potrzeby nie usatrtujemy kolejnej instancji na komputerze 
            // i ładujemy formatkę właściwą aplikacji
            using (new Mutex(true, "WAPRO START", out var newInstance))
            {
                // The mutex is held until Main returns, so a second instance started meanwhile
                // gets newInstance false. newInstance records whether another process already
                // held "WAPRO START".
                SprawdzCzyTrybWO();
                // The WO launch does not depend on newInstance, so a second copy can still start
                // the WAPRO program; the mutex only limits Form1 to one instance.
                if (TrybWO)
                {
                    UruchomAplikacjeWO();
                }
                if (newInstance && PokazujOknoWaproStart)
                {
                    Application.EnableVisualStyles();
                    Application.SetCompatibleTextRenderingDefault(false);
                    Application.Run(new Form1());
                }
            }
        }

        /// <summary>
        /// Sprawdzenie argumentów uruchomienia aplikacji
        /// </summary>
        private static void SprawdzCzyTrybWO()
        {
            var nazwaServeraExeConfig = "";
            var nazwaServeraSql = "";
            var argumenty = Environment.GetCommandLineArgs();

            // Environment.GetCommandLineArgs puts the program path first, so it is checked too but
            // never equals "WO". Each "WO" argument repeats the whole setup.
            foreach (var arg in argumenty)
            {
                if (String.Equals(arg, "WO", StringComparison.OrdinalIgnoreCase))
                {
                    UserContext = new UserContext();
                    Utils.SprawdzTrybWaproOnline(out nazwaServeraExeConfig, out nazwaServeraSql);
                    if (String.IsNullOrEmpty(nazwaServeraExeConfig))
                    {
                        HandleException.SaveToEventLog("Nazwa serwera w pliku konfiguracyjnym XML jest pusta", EventLogEntryType.Information);
                        // The return leaves the whole method, so TrybWO stays false, no path is
                        // built and Main falls back to Form1.
                        return;
                    }
                    if (String.IsNullOrEmpty(nazwaServeraSql))
                    {
                        HandleException.SaveToEventLog("Nazwa serwera w pliku konfiguracyjnym XML jest pusta", EventLogEntryType.Information);
                        return;
                    }
                    TrybWO = true;
                    SqlLogic = new SqlLogic(nazwaServeraExeConfig, nazwaServeraSql);
                    SciezkaAplikacjiWO = SqlLogic.PobierzSciezkeAplikacji();
                }
            }

            // A second pass picks the program keyword, compared case-insensitively. An unknown or
            // missing keyword leaves the bare database path unchanged.
            if (TrybWO)
            {
                foreach (var arg in argumenty)
                {
                    switch (arg.ToLower())
                    {
                        case "analizy":
                            // Analizy and Jpk replace the database path with a folder under the
                            // common files path instead of appending to it.
                            SciezkaAplikacjiWO = $@"{Utils.ZwrocSciezkeDoCommonFiles()}\WAPRO{AppInfo.SubFolderExe(AppInfo.KodProgramu.Analizy)}";
                            break;
                        case "aukcje":
                            // Appends, so repeating a keyword appends its subfolder again, for
                            // example "mag mag" adds the Mag subfolder twice.
                            SciezkaAplikacjiWO += AppInfo.SubFolderExe(AppInfo.KodProgramu.Aukcje);
                            break;
                        case "best":
                            SciezkaAplikacjiWO += AppInfo.SubFolderExe(AppInfo.KodProgramu.Best);
                            break;
                        case "fakir":
                            SciezkaAplikacjiWO += AppInfo.SubFolderExe(AppInfo.KodProgramu.Fakir);
                            break;
                        case "fakturka":
                            SciezkaAplikacjiWO += AppInfo.SubFolderExe(AppInfo.KodProgramu.Fakturka);
                            break;
                        case "gang":
                            SciezkaAplikacjiWO += AppInfo.SubFolderExe(AppInfo.KodProgramu.Gang);
                            break;
                        case "jpk":
                            SciezkaAplikacjiWO = $@"{Utils.ZwrocSciezkeDoCommonFiles()}\WAPRO{AppInfo.SubFolderExe(AppInfo.KodProgramu.Jpk)}";
                            break;
                        case "kaper":
                            SciezkaAplikacjiWO += AppInfo.SubFolderExe(AppInfo.KodProgramu.Kaper);
                            break;
                        case "konsola":
                            SciezkaAplikacjiWO += AppInfo.SubFolderExe(AppInfo.KodProgramu.Konsola);
                            break;
                        case "mag":
                            SciezkaAplikacjiWO += AppInfo.SubFolderExe(AppInfo.KodProgramu.Mag);
                            break;
                        case "mobile":
                            SciezkaAplikacjiWO += AppInfo.SubFolderExe(AppInfo.KodProgramu.Mobile);
                            break;
                    }
                }
            }
            // The check also guarantees at least one character for the Substring(0, 1) below.
            if (!String.IsNullOrEmpty(SciezkaAplikacjiWO))
            {
                // Joining a base ending in a backslash with a subfolder starting with one gives a
                // doubled separator. This collapses it, for example "C:\WAPRO\\Mag" becomes
                // "C:\WAPRO\Mag". The first character is kept, so a network path "\\serwer\..."
                // keeps its leading double backslash.
                SciezkaAplikacjiWO = SciezkaAplikacjiWO.Substring(0, 1) + SciezkaAplikacjiWO.Substring(1).Replace(@"\\", @"\");
            }
        }

        /// <summary>
        /// Sprawdzenie i uruchomienie aplikacji
        /// </summary>
        private static void UruchomAplikacjeWO()
        {
            // A null path from a failed WO setup also makes File.Exists return false.
            if (File.Exists(SciezkaAplikacjiWO))
            {
                KomunikatUzytkownika = PobierzKomunikat(SqlLogic);
                if (KomunikatUzytkownika != null)
                {
                    Application.EnableVisualStyles();
                    Application.SetCompatibleTextRenderingDefault(false);
                    // Application.Run blocks until the message window is closed, so the blocking
                    // check below runs only after the user has seen the message.
                    Application.Run(new FrmKomunikat(KomunikatUzytkownika));
                    if (KomunikatUzytkownika.BlokujStartAplikacji)
                    {
                        // UserContext was created in SprawdzCzyTrybWO when "WO" was found, so it
                        // is available here.
                        HandleException.SaveToEventLog($"Aplikacja zatrzymana ze względu na blokujący komunikat dla użytkownika:\r\n{UserContext.UserName}", EventLogEntryType.Information);
                        // Cleared here as well, so a blocked start leaves the user with no window
                        // at all rather than Form1.
                        PokazujOknoWaproStart = false;
                        return;
                    }
                }
                // Cleared before the launch so that Main does not open Form1 once the program has
                // started.
                PokazujOknoWaproStart = false;
                Directory.SetCurrentDirectory(Path.GetDirectoryName(SciezkaAplikacjiWO));
                // Only the file name is passed, so it is found through the current directory set
                // on the line above.
                Process.Start(Path.GetFileName(SciezkaAplikacjiWO));
            }
            else
            {
                // PokazujOknoWaproStart stays true on this branch, so a first instance still shows
                // Form1.
                HandleException.SaveToEventLog($"Podana ścieżka pliku nie istnieje:\r\n{SciezkaAplikacjiWO}", EventLogEntryType.Information);
            }            
        }

        /// <summary>
        /// Passes the call straight through. SqlLogic is set here because UruchomAplikacjeWO runs
        /// only when TrybWO is true. A null result means there is no message to show.
        /// </summary>
        private static KomunikatUzytkownika PobierzKomunikat(SqlLogic sqlLogic)
        {
            return sqlLogic.PobierzKomunikatUzytkownika();
        }
    }
}
