using System.Windows.Forms;

namespace PELSANIA.WAPRO.WAPROStart
{
    /// <summary>
    /// Główne okno aplikacji
    /// </summary>
    public class Form1 : Form
    {
        public Form1()
        {
            Text = "WAPRO START";
        }
    }
}
