namespace PELSANIA.WAPRO.WAPROStart.Klasy
{
    /// <summary>
    /// Dane globalne aplikacji
    /// </summary>
    public class Globals
    {
    }
}
