// Stands in for the quant-platform server: an HttpListener on localhost that answers the routes the client's
// StrategyDataService calls, in the envelope { success, code, data, message }, from QuantData.
using System;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.Globalization;
using System.IO;
using System.Net;
using System.Text;
using System.Threading.Tasks;
using Newtonsoft.Json;
using Newtonsoft.Json.Serialization;

namespace QuantServer
{
    public class QuantPlatformServer
    {
        private static readonly JsonSerializerSettings CamelCase = new JsonSerializerSettings
        {
            ContractResolver = new CamelCasePropertyNamesContractResolver { NamingStrategy = new CamelCaseNamingStrategy { ProcessDictionaryKeys = false } }
        };

        private readonly QuantData _data;
        private HttpListener _listener;

        /// <summary>
        /// Seeded from the JSON file at seedPath (default: quant-seed.json beside the program).
        /// </summary>
        public QuantPlatformServer(string seedPath = null)
        {
            seedPath = seedPath ?? Path.Combine(AppContext.BaseDirectory, "quant-seed.json");
            _data = JsonConvert.DeserializeObject<QuantData>(File.ReadAllText(seedPath));
        }

        public void Start(int port)
        {
            _listener = new HttpListener();
            _listener.Prefixes.Add(string.Format("http://localhost:{0}/", port));
            _listener.Start();
            _ = AcceptAsync(_listener);
        }

        public void Stop()
        {
            _listener?.Close();
            _listener = null;
        }

        private async Task AcceptAsync(HttpListener listener)
        {
            while (listener.IsListening)
            {
                HttpListenerContext context;
                try
                {
                    context = await listener.GetContextAsync();
                }
                catch (Exception) when (!listener.IsListening)
                {
                    return;
                }
                _ = Task.Run(() => Answer(context));
            }
        }

        private void Answer(HttpListenerContext context)
        {
            object envelope;
            try
            {
                string body;
                using (var reader = new StreamReader(context.Request.InputStream, Encoding.UTF8))
                {
                    body = reader.ReadToEnd();
                }
                object data;
                lock (_data)
                {
                    data = Route(context.Request.HttpMethod, context.Request.Url.AbsolutePath.Trim('/'), context.Request.QueryString, body);
                }
                envelope = new { Success = true, Code = 0, Data = data, Message = "" };
            }
            catch (QuantRequestException ex)
            {
                envelope = new { Success = false, ex.Code, Data = (object)null, ex.Message };
            }
            catch (Exception ex)
            {
                context.Response.StatusCode = 500;
                envelope = new { Success = false, Code = 500, Data = (object)null, ex.Message };
            }
            var bytes = Encoding.UTF8.GetBytes(JsonConvert.SerializeObject(envelope, CamelCase));
            context.Response.ContentType = "application/json; charset=utf-8";
            context.Response.OutputStream.Write(bytes, 0, bytes.Length);
            context.Response.Close();
        }

        private object Route(string method, string path, NameValueCollection query, string body)
        {
            switch (method + " " + path)
            {
                case "GET api/strategies":
                    return _data.MyStrategies;
                case "POST api/strategies":
                    var save = Body<SaveRequest>(body);
                    return _data.SaveStrategy(save.SignCode, save.StrategyType);
                case "POST api/strategies/sync":
                    var sync = Body<SyncRequest>(body);
                    return _data.SyncStrategy(sync.Id, sync.Parameters);
                case "GET api/stocks":
                    return _data.SearchStocks(query["keyword"]);
                case "GET api/indexes":
                    return _data.Indexes.ConvertAll(i => new { i.Name });
                case "GET api/scores":
                    return _data.Scores(query["symbol"], Date(query["begin"]), Date(query["end"]),
                        double.Parse(query["capital"] ?? "0", CultureInfo.InvariantCulture));
                case "GET api/backtest":
                    return _data.Backtest(query["signCode"], query["benchmark"]);
                case "GET api/options":
                    return _data.Options;
                case "GET api/options/values":
                    return _data.SearchOptionValues(query["code"], query["keyword"]);
                case "POST api/compare":
                    var compare = Body<CompareRequest>(body);
                    return _data.Compare(compare.Factors, compare.Begin, compare.End);
                case "GET api/trading":
                    return _data.TradingState();
                default:
                    throw new QuantRequestException(404, "未知接口: " + method + " /" + path);
            }
        }

        private static T Body<T>(string body)
        {
            return JsonConvert.DeserializeObject<T>(body) ?? throw new QuantRequestException(400, "缺少请求内容");
        }

        private static DateTime Date(string text)
        {
            DateTime date;
            if (!DateTime.TryParseExact(text, "yyyy-MM-dd", CultureInfo.InvariantCulture, DateTimeStyles.None, out date))
            {
                throw new QuantRequestException(400, "无效的日期: " + text);
            }
            return date;
        }

        private class SaveRequest
        {
            public string SignCode { get; set; }
            public int StrategyType { get; set; }
        }

        private class SyncRequest
        {
            public long Id { get; set; }
            public Dictionary<string, string> Parameters { get; set; }
        }

        private class CompareRequest
        {
            public List<Factor> Factors { get; set; }
            public DateTime? Begin { get; set; }
            public DateTime? End { get; set; }
        }
    }
}
