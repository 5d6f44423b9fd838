/*
 * Carries the server's failure code alongside its message when the service refuses a request.
 */
using System;

namespace Vellavel.IxsaLia.DataManager.Apis
{
    /// <summary>
    /// 服务端拒绝了请求（信封 success 为 false，或应答不是信封）。
    /// </summary>
    public class ApiException : Exception
    {
        public ApiException(int code, string message) : base(message)
        {
            Code = code;
        }

        public int Code { get; }
    }
}
