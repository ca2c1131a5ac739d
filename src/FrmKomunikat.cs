/*
 * Shows a user's message as read-only text in a window with an OK button below it. The button, or
 * Enter through AcceptButton, closes the window.
 */
using System.Windows.Forms;
using PELSANIA.WAPRO.WAPROStart.Klasy;

namespace PELSANIA.WAPRO.WAPROStart
{
    /// <summary>
    /// Okno komunikatu dla użytkownika
    /// </summary>
    public class FrmKomunikat : Form
    {
        public FrmKomunikat(KomunikatUzytkownika komunikatUzytkownika)
        {
            Text = "Komunikat";
            var przyciskOk = new Button { Text = "OK", Dock = DockStyle.Bottom };
            przyciskOk.Click += (sender, e) => Close();
            // The Fill text box is added before the bottom-docked button, so the button takes its
            // strip first and the text fills what is left.
            Controls.Add(new TextBox { Text = komunikatUzytkownika.Tresc, ReadOnly = true, Multiline = true, Dock = DockStyle.Fill });
            Controls.Add(przyciskOk);
            AcceptButton = przyciskOk;
        }
    }
}
