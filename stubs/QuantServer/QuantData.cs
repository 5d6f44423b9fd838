// Stands in for the quant-platform server: its data, held in memory and seeded from quant-seed.json, and the
// computations it answers with (scores, backtests, comparisons, positions), done plainly on that data.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using Newtonsoft.Json.Linq;

namespace QuantServer
{
    /// <summary>
    /// A request the server refuses; answered in the envelope with this code and message.
    /// </summary>
    public class QuantRequestException : Exception
    {
        public QuantRequestException(int code, string message) : base(message)
        {
            Code = code;
        }

        public int Code { get; }
    }

    public class Stock
    {
        public string Symbol { get; set; }
        public string ContractName { get; set; }
        public string Market { get; set; }
        public Dictionary<string, string> Attributes { get; set; }
        public List<double> Closes { get; set; }
    }

    public class MarketIndex
    {
        public string Name { get; set; }
        public List<double> Closes { get; set; }
    }

    /// <summary>
    /// Moving-average timing: hold the stock on a day when the previous close is above the average of the
    /// Window closes before that day.
    /// </summary>
    public class Strategy
    {
        public string Code { get; set; }
        public string Name { get; set; }
        public int Window { get; set; }
    }

    public class MyStrategy
    {
        public long Id { get; set; }
        public string Name { get; set; }
        public string SignCode { get; set; }
        public string Symbol { get; set; }
        public string ContractName { get; set; }
        public string Period { get; set; }
        public int StrategyType { get; set; }
        public Dictionary<string, string> Parameters { get; set; }
        public int StrategyStairViewLevel { get; set; }
        public bool StrategyIsMaster { get; set; }
    }

    public class Order
    {
        public string OrderId { get; set; }
        public string Time { get; set; }
        public string Symbol { get; set; }
        public string ContractName { get; set; }
        public string Direction { get; set; }
        public double Price { get; set; }
        public int Quantity { get; set; }
        public int FilledQuantity { get; set; }
        public string Status { get; set; }
        public string StrategyName { get; set; }
        public string Period { get; set; }
        public string Feedback { get; set; }
    }

    public class LogEntry
    {
        public string Time { get; set; }
        public string Title { get; set; }
        public string Content { get; set; }
    }

    public class Factor
    {
        public string Code { get; set; }
        public List<string> Values { get; set; }
    }

    public class QuantData
    {
        public List<Stock> Stocks { get; set; } = new List<Stock>();
        public List<MarketIndex> Indexes { get; set; } = new List<MarketIndex>();
        public List<Strategy> Strategies { get; set; } = new List<Strategy>();
        public JArray Options { get; set; } = new JArray();
        public List<MyStrategy> MyStrategies { get; set; } = new List<MyStrategy>();
        public List<Order> Orders { get; set; } = new List<Order>();
        public List<LogEntry> Logs { get; set; } = new List<LogEntry>();

        /// <summary>
        /// The day of each close: the last close is today's, one a day before it.
        /// </summary>
        private DateTime DateOf(int index)
        {
            return DateTime.Today.AddDays(index - (Stocks[0].Closes.Count - 1));
        }

        public List<object> SearchStocks(string keyword)
        {
            if (string.IsNullOrWhiteSpace(keyword))
            {
                return new List<object>();
            }
            return Stocks.Where(s => s.Symbol.Contains(keyword) || s.ContractName.Contains(keyword))
                .Select(s => (object)new { s.Symbol, s.ContractName, s.Market }).ToList();
        }

        public List<object> Scores(string symbol, DateTime begin, DateTime end, double capital)
        {
            var stock = FindStock(symbol);
            var (from, to) = Range(begin, end);
            return Strategies
                .Select(s => new { Strategy = s, Equity = Equity(stock.Closes, s.Window, from, to) })
                .OrderByDescending(x => x.Equity[x.Equity.Length - 1])
                .Select(x => (object)new
                {
                    SignCode = x.Strategy.Code + "." + stock.Symbol,
                    x.Strategy.Name,
                    ReturnRate = Math.Round(x.Equity[x.Equity.Length - 1] - 1, 4),
                    FinalCapital = Math.Round(capital * x.Equity[x.Equity.Length - 1], 2)
                }).ToList();
        }

        /// <summary>
        /// The strategy of the sign code on its stock against the benchmark, over every seeded day.
        /// </summary>
        public object Backtest(string signCode, string benchmarkName)
        {
            var (strategy, stock) = ParseSignCode(signCode);
            var benchmark = Indexes.FirstOrDefault(i => i.Name == benchmarkName)
                ?? throw new QuantRequestException(404, "未找到基准指数: " + benchmarkName);
            int last = stock.Closes.Count - 1;
            var equity = Equity(stock.Closes, strategy.Window, 0, last);
            var points = Enumerable.Range(0, last + 1).Select(i => new
            {
                Date = DateOf(i),
                Value = Math.Round(equity[i], 4),
                BenchmarkValue = Math.Round(benchmark.Closes[i] / benchmark.Closes[0], 4)
            }).ToList();
            return new
            {
                SignCode = signCode,
                strategy.Name,
                stock.Symbol,
                stock.ContractName,
                ReturnRate = Math.Round(equity[last] - 1, 4),
                BenchmarkReturnRate = Math.Round(benchmark.Closes[last] / benchmark.Closes[0] - 1, 4),
                Points = points
            };
        }

        public MyStrategy SaveStrategy(string signCode, int strategyType)
        {
            var (strategy, stock) = ParseSignCode(signCode);
            var saved = new MyStrategy
            {
                Id = MyStrategies.Count == 0 ? 1 : MyStrategies.Max(s => s.Id) + 1,
                Name = strategy.Name,
                SignCode = signCode,
                Symbol = stock.Symbol,
                ContractName = stock.ContractName,
                Period = "日线",
                StrategyType = strategyType,
                Parameters = new Dictionary<string, string> { { "MA", strategy.Window.ToString(CultureInfo.InvariantCulture) } },
                StrategyStairViewLevel = 1,
                StrategyIsMaster = true
            };
            MyStrategies.Add(saved);
            Log("保存", string.Format("保存策略 {0}：{1} {2}", saved.Name, saved.Symbol, saved.ContractName));
            return saved;
        }

        /// <summary>
        /// Writes the synced parameters over those of my strategy.
        /// </summary>
        public MyStrategy SyncStrategy(long id, Dictionary<string, string> parameters)
        {
            var mine = MyStrategies.FirstOrDefault(s => s.Id == id) ?? throw new QuantRequestException(404, "策略不存在: " + id);
            foreach (var pair in parameters ?? new Dictionary<string, string>())
            {
                mine.Parameters[pair.Key] = pair.Value;
            }
            Log("同步", string.Format("同步策略 {0}：{1} {2}", mine.Name, mine.Symbol, mine.Period));
            return mine;
        }

        /// <summary>
        /// Values of the option's stock attribute that contain the keyword.
        /// </summary>
        public List<string> SearchOptionValues(string code, string keyword)
        {
            return Stocks.Select(s => s.Attributes.TryGetValue(code ?? "", out var value) ? value : null)
                .Where(v => v != null && v.Contains(keyword ?? ""))
                .Distinct().ToList();
        }

        /// <summary>
        /// The stocks that meet every factor (their attribute is one of its values), each with its rise over
        /// the range (every seeded day when no date is given).
        /// </summary>
        public List<object> Compare(List<Factor> factors, DateTime? begin, DateTime? end)
        {
            var (from, to) = Range(begin ?? DateTime.MinValue, end ?? DateTime.MaxValue);
            return Stocks
                .Where(s => (factors ?? new List<Factor>()).All(f => f.Values == null || f.Values.Count == 0
                    || (s.Attributes.TryGetValue(f.Code, out var value) && f.Values.Contains(value))))
                .Select(s => (object)new
                {
                    s.Symbol,
                    s.ContractName,
                    s.Market,
                    UpDownRateData = Math.Round(s.Closes[to] / s.Closes[from] - 1, 4)
                }).ToList();
        }

        /// <summary>
        /// Logs, orders, and the positions the filled orders make, valued at the last close.
        /// </summary>
        public object TradingState()
        {
            var positions = Orders.Where(o => o.FilledQuantity > 0).GroupBy(o => o.Symbol).Select(g =>
            {
                var buys = g.Where(o => o.Direction == "买入").ToList();
                int quantity = buys.Sum(o => o.FilledQuantity) - g.Where(o => o.Direction == "卖出").Sum(o => o.FilledQuantity);
                double cost = buys.Sum(o => o.Price * o.FilledQuantity) / Math.Max(1, buys.Sum(o => o.FilledQuantity));
                double lastPrice = FindStock(g.Key).Closes.Last();
                return new
                {
                    Symbol = g.Key,
                    g.First().ContractName,
                    Quantity = quantity,
                    CostPrice = Math.Round(cost, 2),
                    LastPrice = lastPrice,
                    Profit = Math.Round((lastPrice - cost) * quantity, 2)
                };
            }).Where(p => p.Quantity > 0).ToList();
            return new { Logs, Orders, Positions = positions };
        }

        private void Log(string title, string content)
        {
            Logs.Add(new LogEntry { Time = DateTime.Now.ToString("HH:mm:ss"), Title = title, Content = content });
        }

        private Stock FindStock(string symbol)
        {
            return Stocks.FirstOrDefault(s => s.Symbol == symbol) ?? throw new QuantRequestException(404, "未找到股票: " + symbol);
        }

        /// <summary>
        /// A sign code is the strategy code and the stock symbol, e.g. "MA5.600519".
        /// </summary>
        private (Strategy, Stock) ParseSignCode(string signCode)
        {
            var parts = (signCode ?? "").Split('.');
            var strategy = Strategies.FirstOrDefault(s => s.Code == parts[0]);
            if (parts.Length != 2 || strategy == null)
            {
                throw new QuantRequestException(400, "无效的策略代码: " + signCode);
            }
            return (strategy, FindStock(parts[1]));
        }

        /// <summary>
        /// First and last index of the days within [begin, end]; at least two days are needed.
        /// </summary>
        private (int, int) Range(DateTime begin, DateTime end)
        {
            var inRange = Enumerable.Range(0, Stocks[0].Closes.Count).Where(i => DateOf(i) >= begin.Date && DateOf(i) <= end.Date).ToList();
            if (inRange.Count < 2)
            {
                throw new QuantRequestException(400, "所选区间内没有足够的行情数据");
            }
            return (inRange.First(), inRange.Last());
        }

        /// <summary>
        /// The strategy's equity from index from to index to, starting at 1.
        /// </summary>
        private static double[] Equity(List<double> closes, int window, int from, int to)
        {
            var equity = new double[to - from + 1];
            equity[0] = 1;
            for (int t = from + 1; t <= to; t++)
            {
                bool hold = t - window >= 0 && closes[t - 1] > closes.Skip(t - window).Take(window).Average();
                equity[t - from] = equity[t - from - 1] * (hold ? closes[t] / closes[t - 1] : 1);
            }
            return equity;
        }
    }
}
