namespace pelreria.BrowserCookie
{
    public class Browser
    {
        /// <summary>
        /// The browser whose cookies are used; only stored in the settings here.
        /// </summary>
        public enum BrowserType
        {
            None,
        }
    }
}
