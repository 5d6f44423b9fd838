using System;
using System.Collections.Generic;
using Newtonsoft.Json;
using Vellavel.IxsaLia.Infrastructure.Models.WebResponseModels.QuantitativePlatform;

namespace Vellavel.IxsaLia.Infrastructure.Plugins
{
    /// <summary>
    /// 同步策略：解析“已加入▶同步策略◀”开头的整行内容，并保存交易模块发来的填充数据，
    /// 直到对应 Type 的视图模型（1 策略比较器，2 策略评分器）取走。
    /// </summary>
    public class SyncStrategyFillManager
    {
        /// <summary>
        /// 复制出的同步行以此开头，其后是同步策略 JSON。
        /// </summary>
        public const string SyncPrefix = "已加入▶同步策略◀";

        private readonly Dictionary<int, SyncStrategyJsonModel> _fills = new Dictionary<int, SyncStrategyJsonModel>();

        public static SyncStrategyFillManager Instance { get; } = new SyncStrategyFillManager();

        /// <summary>
        /// Raised with the Type after a fill was stored, so a view model that already exists can take it.
        /// </summary>
        public event Action<int> FillDataChanged;

        /// <summary>
        /// True when the text (leading whitespace ignored) starts with the sync prefix; json is what
        /// follows it, trimmed. Otherwise false and json is null.
        /// </summary>
        public static bool TryStripSyncPrefix(string text, out string json)
        {
            json = null;
            var line = text?.TrimStart();
            if (line == null || !line.StartsWith(SyncPrefix, StringComparison.Ordinal))
            {
                return false;
            }
            json = line.Substring(SyncPrefix.Length).Trim();
            return true;
        }

        /// <summary>
        /// True when json is a strategy JSON object with at least one strategy entry.
        /// </summary>
        public static bool TryParseSyncJson(string json, out SyncStrategyJsonModel model)
        {
            model = null;
            if (string.IsNullOrWhiteSpace(json))
            {
                return false;
            }
            try
            {
                model = JsonConvert.DeserializeObject<SyncStrategyJsonModel>(json);
            }
            catch (JsonException)
            {
                return false;
            }
            if (model?.Strategies == null || model.Strategies.Count == 0)
            {
                model = null;
                return false;
            }
            return true;
        }

        /// <summary>
        /// Stores the fill under its Type, replacing an earlier one not yet taken.
        /// </summary>
        public void SetFillData(SyncStrategyJsonModel model)
        {
            lock (_fills)
            {
                _fills[model.Type] = model;
            }
            FillDataChanged?.Invoke(model.Type);
        }

        /// <summary>
        /// Returns the stored fill of this Type and clears it; null when there is none.
        /// </summary>
        public SyncStrategyJsonModel TakeFillData(int type)
        {
            lock (_fills)
            {
                SyncStrategyJsonModel model;
                if (_fills.TryGetValue(type, out model))
                {
                    _fills.Remove(type);
                }
                return model;
            }
        }
    }
}
