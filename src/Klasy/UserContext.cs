using System;

namespace PELSANIA.WAPRO.WAPROStart.Klasy
{
    /// <summary>
    /// Kontekst zalogowanego użytkownika
    /// </summary>
    public class UserContext
    {
        /// <summary>
        /// Nazwa zalogowanego użytkownika
        /// </summary>
        public string UserName { get; } = Environment.UserName;
    }
}
