/*
 * Data shapes that Newtonsoft.Json maps the update check's JSON onto. ApiResponse<T> is the
 * envelope, with a success flag, a code, a message and a payload. UpdateInfo is the payload that
 * UpdateService returns to its caller, with version, download location and size, title and
 * description.
 */
using Newtonsoft.Json;
namespace Vellavel.IxsaLia.Updater.Models
{
    /// <summary>
    /// API通用响应模型
    /// </summary>
    public class ApiResponse<T>
    {
        [JsonProperty("success")]
        public bool Success { get; set; }

        /// <summary>
        /// UpdateService accepts Data only when Code is 0; it never consults Success.
        /// </summary>
        [JsonProperty("code")]
        public int Code { get; set; }

        /// <summary>
        /// Null when the JSON has no data field; UpdateService then returns an UpdateInfo with
        /// HasUpdate false.
        /// </summary>
        [JsonProperty("data")]
        public T Data { get; set; }

        [JsonProperty("message")]
        public string Message { get; set; }
    }

    /// <summary>
    /// 更新信息模型（包含版本检查和下载信息）
    /// </summary>
    public class UpdateInfo
    {
        /// <summary>
        /// 是否有更新
        /// </summary>
        [JsonProperty("isNeedUp")]
        public bool HasUpdate { get; set; }

        /// <summary>
        /// 最新版本号
        /// </summary>
        [JsonProperty("version")]
        public string Version { get; set; }

        /// <summary>
        /// 下载地址（完整的URL路径）
        /// </summary>
        [JsonProperty("fileUrl")]
        public string DownloadUrl { get; set; }

        /// <summary>
        /// 文件大小（单位：字节）
        /// </summary>
        [JsonProperty("fileSize")]
        public long FileSize { get; set; }

        /// <summary>
        /// 更新标题
        /// </summary>
        [JsonProperty("title")]
        public string UpdateTitle { get; set; }

        /// <summary>
        /// 状态
        /// </summary>
        [JsonProperty("status")]
        public int Status { get; set; }

        /// <summary>
        /// 客户端IP地址
        /// </summary>
        [JsonProperty("clientIP")]
        public string ClientIp { get; set; }


        /// <summary>
        /// 更新描述
        /// </summary>
        [JsonProperty("summary")]
        public string UpdateDescription { get; set; }
    }
}
