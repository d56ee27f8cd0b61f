/*
 * POST and GET share one client and one send routine, so they differ only in the HTTP method and
 * the body. The token is read from Preferences on every call, so a token saved under access_token
 * is used from the next request on.
 */
using System;
using System.Net.Http;
using System.Net.Http.Headers;
using System.Text;
using System.Threading.Tasks;
using Newtonsoft.Json;
using Xamarin.Essentials;

namespace rentaLix.ServiceConfiguration
{
    /// <summary>
    /// Sends each call to Constants.BaseUrl + action, with the saved access token as a bearer token,
    /// and reads the whole answer as a WebServiceResult. It never throws: a failure comes back as an
    /// ErrorCode (the HTTP status, or -1) with a message.
    /// </summary>
    public class WebService : IWebService
    {
        /// <summary>
        /// One client serves the whole app, because creating a client per call can exhaust sockets.
        /// </summary>
        static readonly HttpClient client = new HttpClient();

        public Task<WebServiceResult<T>> PostAsync<T>(string action, string objectdata)
        {
            return SendAsync<T>(HttpMethod.Post, action, new StringContent(objectdata ?? "", Encoding.UTF8, "application/json"));
        }

        public Task<WebServiceResult<T>> GetAsync<T>(string action, string objectdata)
        {
            return SendAsync<T>(HttpMethod.Get, action, null);
        }

        async Task<WebServiceResult<T>> SendAsync<T>(HttpMethod method, string action, HttpContent content)
        {
            try
            {
                var request = new HttpRequestMessage(method, Constants.BaseUrl + action) { Content = content };
                // With the empty default, no Authorization header is added, so a call made before
                // a token is saved goes out without one.
                var token = Preferences.Get("access_token", "");
                if (!string.IsNullOrEmpty(token))
                    request.Headers.Authorization = new AuthenticationHeaderValue("Bearer", token);
                using (var response = await client.SendAsync(request).ConfigureAwait(false))
                {
                    // The body is not read on a failure status, so a 401, for example, gives
                    // ErrorCode 401 and the status's reason phrase.
                    if (!response.IsSuccessStatusCode)
                        return new WebServiceResult<T> { ErrorCode = (int)response.StatusCode, ErrorMessage = response.ReasonPhrase };
                    var body = await response.Content.ReadAsStringAsync().ConfigureAwait(false);
                    // Fields that are null in the JSON leave the defaults in place; an empty body,
                    // or one holding only null, deserializes to null and becomes ErrorCode -1.
                    return JsonConvert.DeserializeObject<WebServiceResult<T>>(body, new JsonSerializerSettings { NullValueHandling = NullValueHandling.Ignore })
                        ?? new WebServiceResult<T> { ErrorCode = -1, ErrorMessage = "The server sent no answer." };
                }
            }
            catch (Exception ex)
            {
                // Network errors, timeouts (as cancellations) and malformed JSON all end here as
                // ErrorCode -1 with the exception's message.
                return new WebServiceResult<T> { ErrorCode = -1, ErrorMessage = ex.Message };
            }
        }
    }
}
