/*
 * Tests the two static steps that turn a clipboard or log line into a sync request.
 * TryStripSyncPrefix removes a leading marker and surrounding whitespace and returns the JSON.
 * TryParseSyncJson reads that JSON into a SyncStrategyJsonModel. Both report failure by returning
 * false with a null out value.
 */
using Vellavel.IxsaLia.Infrastructure.Models.WebResponseModels.QuantitativePlatform;
using Vellavel.IxsaLia.Infrastructure.Plugins;
using Xunit;

namespace Vellavel.IxsaLia.Tests.Infrastructure
{
    /// <summary>
    /// The sync line rules behind jobs P2 (clipboard sync) and P7 (paste into the JSON editor).
    /// </summary>
    public class SyncStrategyFillManagerTests
    {
        private const string Json = "{\"Type\":2,\"Strategies\":[{\"Symbol\":\"600000\",\"Period\":\"日线\",\"Parameters\":{\"MA\":\"20\"}}]}";

        [Fact]
        public void SyncLineIsStrippedAndParsed()
        {
            string json;
            // Spaces before the marker and the trailing CRLF are dropped, and the JSON comes back
            // unchanged.
            Assert.True(SyncStrategyFillManager.TryStripSyncPrefix("  已加入▶同步策略◀ " + Json + "\r\n", out json));
            Assert.Equal(Json, json);

            SyncStrategyJsonModel model;
            Assert.True(SyncStrategyFillManager.TryParseSyncJson(json, out model));
            Assert.Equal(2, model.Type);
            Assert.Equal("600000", model.Strategies[0].Symbol);
            Assert.Equal("日线", model.Strategies[0].Period);
            Assert.Equal("20", model.Strategies[0].Parameters["MA"]);
        }

        /// <summary>
        /// The marker must open the text: a word before it, or null, is refused.
        /// </summary>
        [Theory]
        [InlineData("复制 已加入▶同步策略◀" + Json)]
        [InlineData(null)]
        public void TextWithoutLeadingPrefixIsRefused(string text)
        {
            string json;
            Assert.False(SyncStrategyFillManager.TryStripSyncPrefix(text, out json));
            Assert.Null(json);
        }

        /// <summary>
        /// Truncated JSON, a model with no Strategies list and an empty string all fail to parse.
        /// </summary>
        [Theory]
        [InlineData("{\"Type\":1,\"Strategies\":[")]
        [InlineData("{\"Type\":1}")]
        [InlineData("")]
        public void InvalidOrEmptyStrategyJsonIsRefused(string json)
        {
            SyncStrategyJsonModel model;
            Assert.False(SyncStrategyFillManager.TryParseSyncJson(json, out model));
            Assert.Null(model);
        }
    }
}
