/*
 * Downloads a resource from a URI with WebClient, either to a file or into a byte array. Both
 * overloads disable caching, so each call fetches afresh, and they dispose the client after the
 * blocking call; download errors propagate to the caller.
 */
using System.Net;
using System.Net.Cache;


namespace ExportLib
{
    public class SpreadsheetLoader
    {
        /// <summary>
        /// Загружает файл по ссылке
        /// </summary>
        public void Load(string uri, string fileName)
        {
            using (var webClient = new WebClient())
            {
                webClient.CachePolicy = new RequestCachePolicy(RequestCacheLevel.NoCacheNoStore);

                webClient.DownloadFile(uri, fileName);
            }
        }

        /// <summary>
        /// Выгружает файл по ссылке в переменную
        /// </summary>
        public void Load(string uri, out byte[] result)
        {
            using (var webClient = new WebClient())
            {
                webClient.CachePolicy = new RequestCachePolicy(RequestCacheLevel.NoCacheNoStore);

                result = webClient.DownloadData(uri);
            }
        }
    }
}
