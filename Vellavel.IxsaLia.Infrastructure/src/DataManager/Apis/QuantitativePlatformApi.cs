using System;
using System.Net.Http;
using System.Text;
using System.Threading.Tasks;
using Newtonsoft.Json;

namespace Vellavel.IxsaLia.DataManager.Apis
{
    /// <summary>
    /// 量化平台服务端接口：请求与应答都是 JSON，应答装在 <see cref="ApiResponse{T}"/> 信封里。
    /// </summary>
    public class QuantitativePlatformApi
    {
        private readonly HttpClient _httpClient;

        /// <param name="baseUrl">服务端地址，如 http://localhost:5080/；路由相对于它</param>
        public QuantitativePlatformApi(string baseUrl)
        {
            _httpClient = new HttpClient { BaseAddress = new Uri(baseUrl.EndsWith("/") ? baseUrl : baseUrl + "/") };
        }

        /// <summary>
        /// GET route（含查询串），返回信封里的 data。
        /// </summary>
        public Task<T> GetAsync<T>(string route)
        {
            return SendAsync<T>(new HttpRequestMessage(HttpMethod.Get, route));
        }

        /// <summary>
        /// POST body（序列化为 JSON）到 route，返回信封里的 data。
        /// </summary>
        public Task<T> PostAsync<T>(string route, object body)
        {
            return SendAsync<T>(new HttpRequestMessage(HttpMethod.Post, route)
            {
                Content = new StringContent(JsonConvert.SerializeObject(body), Encoding.UTF8, "application/json")
            });
        }

        /// <summary>
        /// A refused request (success false, or no envelope in the answer) throws ApiException with the
        /// server's code and message; a connection failure throws HttpRequestException.
        /// </summary>
        private async Task<T> SendAsync<T>(HttpRequestMessage request)
        {
            using (request)
            using (var response = await _httpClient.SendAsync(request).ConfigureAwait(false))
            {
                var text = await response.Content.ReadAsStringAsync().ConfigureAwait(false);
                ApiResponse<T> envelope = null;
                try
                {
                    envelope = JsonConvert.DeserializeObject<ApiResponse<T>>(text);
                }
                catch (JsonException)
                {
                }
                if (envelope == null || !envelope.Success)
                {
                    throw new ApiException(envelope?.Code ?? (int)response.StatusCode, envelope?.Message ?? response.ReasonPhrase);
                }
                return envelope.Data;
            }
        }
    }
}
