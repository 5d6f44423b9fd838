using Newtonsoft.Json;

namespace Vellavel.IxsaLia.DataManager.Apis
{
    /// <summary>
    /// 服务端应答信封：success 为 false 时 code 与 message 说明原因。
    /// </summary>
    public class ApiResponse<T>
    {
        [JsonProperty("success")]
        public bool Success { get; set; }

        [JsonProperty("code")]
        public int Code { get; set; }

        [JsonProperty("data")]
        public T Data { get; set; }

        [JsonProperty("message")]
        public string Message { get; set; }
    }
}
