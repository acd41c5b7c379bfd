using System.Text.RegularExpressions;

namespace Utils
{
    public static class StringExtensions
    {
        /// <summary>
        /// Drops every "(...)" part, e.g. the "(Clone)" Unity adds to the sprites an atlas hands out.
        /// </summary>
        public static string RemoveBracketsInText(this string text)
        {
            return Regex.Replace(text, @"\(.*?\)", string.Empty);
        }
    }
}
