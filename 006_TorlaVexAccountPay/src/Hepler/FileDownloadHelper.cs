/*
 * Fetches a URL with HTTP GET and deserializes the response body as JSON into T. The synchronous
 * wrapper blocks on the asynchronous version.
 */
using Newtonsoft.Json;
using System;
using System.Net.Http;
using System.Threading.Tasks;

namespace TorlaVex.AccountPay.Hepler
{
    public static class FileDownloadHelper
    {
        public static async Task<T> GetJsonDataAsync<T>(string url)
        {
            using (HttpClient http = new HttpClient())
            {
                using (HttpResponseMessage res = await http.GetAsync(url))
                {
                    var json = await res.Content.ReadAsStringAsync();

                    return JsonConvert.DeserializeObject<T>(json);
                }
            }
        }
        public static T GetJsonData<T>(string url)
        {
            // Running on the thread pool means the inner awaits don't need the calling thread, so
            // blocking on Result doesn't wait on itself. Failures arrive wrapped in an
            // AggregateException.
            var task=Task.Run(async () =>
            {
                return await GetJsonDataAsync<T>(url);
            });
            return task.Result;
        }
    }
}
