namespace CaldaLia.Utils
{
    public static class UrlHelper
    {
        /// <summary>
        /// Drops the whitespace and line breaks a url picks up around it in a file.
        /// </summary>
        public static string Trim(string url)
        {
            return url.Trim();
        }
    }
}
