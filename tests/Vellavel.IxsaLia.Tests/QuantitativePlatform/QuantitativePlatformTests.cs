/*
 * Drives the quantitative platform view models against a QuantPlatformServer through
 * StrategyDataService and asserts on the data that server returns. View models load
 * asynchronously, so each test polls with Until instead of awaiting a result. Errors reach
 * RecordingDialog, whose queue the tests read. Fills pass through the shared
 * SyncStrategyFillManager.Instance, either before a view model exists (the comparer) or while it
 * runs (the scorer).
 */
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Vellavel.IxsaLia.Infrastructure.Models.WebResponseModels.QuantitativePlatform;
using Vellavel.IxsaLia.Infrastructure.Plugins;
using Vellavel.IxsaLia.Presentation.ViewModels.Common.Dialog;
using Vellavel.IxsaLia.Presentation.ViewModels.QuantitativePlatformViewModels;
using Vellavel.IxsaLia.Presentation.ViewModels.QuantitativePlatformViewModels.Services;
using Xunit;

namespace Vellavel.IxsaLia.Tests.QuantitativePlatform
{
    /// <summary>
    /// The platform's view models through StrategyDataService against the stand-in server, started fresh for
    /// each test on a free loopback port. Only one test creates each view model that takes fills (the scorer,
    /// the comparer), so no earlier instance takes a fill meant for a later one. The view models post to the
    /// static ServiceManager.MainDispatcher, so this runs apart from tests that replace it.
    /// </summary>
    [Collection("MainDispatcher")]
    public class QuantitativePlatformTests : StandInServerTests
    {
        /// <summary>
        /// A fresh recorder for each test, since xUnit builds a new class instance for every test.
        /// </summary>
        private readonly RecordingDialog _dialog = new RecordingDialog();

        /// <summary>
        /// ConcurrentQueue lets messages arrive from other threads while a test reads the queue.
        /// </summary>
        private sealed class RecordingDialog : IDialogManager
        {
            public readonly ConcurrentQueue<string> Messages = new ConcurrentQueue<string>();

            public void ShowMessage(string message)
            {
                Messages.Enqueue(message);
            }
        }

        /// <summary>
        /// Waits up to 5 s for the condition; while waiting, a list changing under it counts as not yet.
        /// </summary>
        private static async Task Until(Func<bool> condition)
        {
            // 250 polls of 20 ms each make the limit; the final check outside the loop is
            // unguarded, so on timeout its exception or false result fails the test.
            for (int i = 0; i < 250; i++)
            {
                // Enumerating or indexing a collection while it changes throws these two
                // exceptions, so here they count as not ready rather than failing.
                try
                {
                    if (condition())
                    {
                        return;
                    }
                }
                catch (InvalidOperationException)
                {
                }
                catch (ArgumentOutOfRangeException)
                {
                }
                await Task.Delay(20);
            }
            Assert.True(condition());
        }

        [Fact]
        public async Task P2_MyStrategiesLoadThroughRefreshCommand()
        {
            // Without a service the refresh command cannot run.
            Assert.False(new LanrinexMystrategyViewModel(null, null).RefreshCommand.CanExecute(null));

            var vm = new LanrinexMystrategyViewModel(_service, _dialog);
            vm.RefreshCommand.Execute(null);

            // Refresh runs in the background, so the list is polled until the server's two
            // strategies arrive.
            await Until(() => vm.Strategies.Count == 2);
            Assert.Equal(new[] { "600519", "600036" }, vm.Strategies.Select(s => s.Symbol));
            Assert.False(vm.IsEmpty);
        }

        [Fact]
        public async Task SyncLine_SyncsStrategiesOfTheSameSymbolAndPeriodInOrder()
        {
            var vm = new LanrinexMystrategyViewModel(_service, _dialog);
            // Only the log line with the prefix is a sync line; the others are ignored.
            var lines = (await _service.GetTradingStateAsync()).Logs.Select(l => l.Content).ToList();
            // TryStripSyncPrefix works as a filter here: lines it refuses map to null and are
            // dropped.
            var jsons = lines.Select(l => SyncStrategyFillManager.TryStripSyncPrefix(l, out var json) ? json : null).Where(j => j != null).ToList();
            Assert.Single(jsons);

            // Match: 600519 日线 gets MA=10 and is selected.
            Assert.True(await vm.TrySyncStrategyJson(jsons[0], fromStrategyFill: false));
            Assert.Equal("MA=10", vm.SelectedStrategy.ParametersText);
            Assert.Equal(1, vm.SelectedStrategy.Id);

            // No match for 600036 日线 (it runs on 60分钟): the sync stops there, the next entry is not synced.
            var json2 = "{\"Type\":2,\"Strategies\":[{\"Symbol\":\"600036\",\"Period\":\"日线\",\"Parameters\":{\"MA\":\"30\"}},"
                + "{\"Symbol\":\"600036\",\"Period\":\"60分钟\",\"Parameters\":{\"MA\":\"30\"}}]}";
            Assert.False(await vm.TrySyncStrategyJson(json2, fromStrategyFill: false));
            // 600036 keeps MA=10, so the second entry, whose period would have matched, was never
            // applied.
            Assert.Equal("MA=10", vm.Strategies.Single(s => s.Symbol == "600036").ParametersText);
            // The dialog message names the symbol and period that found no match.
            Assert.Contains(_dialog.Messages, m => m.Contains("600036") && m.Contains("日线"));
        }

        [Fact]
        public async Task P3_ScorerScoresTheChosenStockRequestsBacktestAndTakesFill()
        {
            var vm = new StockQuantitativeTimingViewModel(_service, _dialog);
            var requests = new List<BacktestViewEventArgs>();
            // BacktestCommand reports through ViewModelEventRaised, and each event is captured to
            // check what was requested.
            vm.ViewModelEventRaised += e => requests.Add((BacktestViewEventArgs)e);
            // The scorer loads its compare index and saved strategies on construction, so both are
            // awaited first.
            await Until(() => vm.SelectedCompareIndex != null && vm.SavedStrategies.Count == 2);
            Assert.Equal("沪深300", vm.SelectedCompareIndex.Name);

            vm.SearchText = "茅台";
            await Until(() => vm.Suggestions.Count == 1);
            // Choosing the one suggestion starts scoring; three scores are expected, sorted by
            // ReturnRate from highest down.
            vm.OnStockSelected(vm.Suggestions[0].Content);
            await Until(() => vm.Scores.Count == 3);
            Assert.Equal(vm.Scores.OrderByDescending(s => s.ReturnRate).Select(s => s.SignCode), vm.Scores.Select(s => s.SignCode));

            vm.BacktestCommand.Execute(vm.Scores[0]);
            // The request carries the chosen score's SignCode and strategy type 2.
            Assert.Equal(vm.Scores[0].SignCode, requests.Single().SignCode);
            Assert.Equal(2, requests.Single().StrategyType);

            // A Type-2 fill stored while the scorer exists selects and scores its stock.
            SyncStrategyFillManager.Instance.SetFillData(new SyncStrategyJsonModel
            {
                Type = 2,
                Strategies = new List<SyncStrategyItem> { new SyncStrategyItem { Symbol = "600036", Period = "日线" } }
            });
            // Every score must move to the filled stock, checked through the SignCode suffix, and
            // the search text shows its symbol.
            await Until(() => vm.SelectedStock?.Symbol == "600036" && vm.Scores.All(s => s.SignCode.EndsWith(".600036")));
            Assert.Equal("600036", vm.SearchText);
        }

        [Fact]
        public async Task P4_ComparerTakesPendingFillAndComparesStocksMeetingEveryFactor()
        {
            // Stored before the comparer exists, as when SyncStrategyEvent switches to its tab.
            SyncStrategyFillManager.Instance.SetFillData(new SyncStrategyJsonModel
            {
                Type = 1,
                Strategies = new List<SyncStrategyItem> { new SyncStrategyItem { Parameters = new Dictionary<string, string> { { "industry", "白酒, 新能源" } } } }
            });
            // Construction picks up the pending Type-1 fill, so the industry factor already holds
            // the two values split from the comma list with spaces trimmed.
            var vm = new StrategyQuantificationPlatformViewModel(_service, _dialog);
            await Until(() => vm.Stocks.Count == 3);
            Assert.Equal(new[] { "白酒", "新能源" }, vm.Options.Single(o => o.Code == "industry").SelectedValues);

            var board = vm.Options.Single(o => o.Code == "board");
            var area = vm.Options.Single(o => o.Code == "area");
            Assert.True(vm.CanOptionView(board));
            Assert.True(vm.CanOptionView(area));   // PopupType 3 opens with no values listed
            // Adding a board factor narrows the three stocks to one, whose non-zero rate shows it
            // came back with quote data.
            board.SelectedValues = new List<string> { "创业板" };
            vm.AddFactorCommand.Execute(board);
            await Until(() => vm.Stocks.Count == 1);
            Assert.Equal("300750", vm.Stocks[0].Symbol);
            Assert.NotEqual(0, vm.Stocks[0].UpDownRateData);
        }

        [Fact]
        public async Task P5_FactorDialogEditsACopyUntilCommitted()
        {
            // Options come straight from the server, so the dialog view models can be built
            // without the comparer.
            var options = await _service.GetStrategyOptionsAsync();
            var industry = new StrategyOptionItemVM(options.Single(o => o.Code == "industry"), _service);
            // PendingOptionItemVM works on a copy of the industry factor, so the source stays
            // empty until CommitToSource.
            var pending = new PendingOptionItemVM(industry);
            Assert.True(pending.OptionExItems[0].HasChildren);
            // The last item must be the custom entry, which takes free text after BeginCustomEdit.
            var custom = Assert.IsType<CustomPendingOptionExItemVM>(pending.OptionExItems.Last());

            pending.OptionExItems[0].Children[0].IsSelected = true;   // 白酒
            custom.BeginCustomEdit();
            custom.CustomText = "医药";
            Assert.True(pending.IsSelectStock);
            // Filter results come from the pending selection, one listed choice plus the custom
            // text, without touching the source.
            await pending.LoadFilterResultsAsync();
            Assert.Equal(new[] { "600519", "000858" }, pending.FilterResults.Select(s => s.Symbol));
            Assert.Empty(industry.SelectedValues);

            pending.CommitToSource();
            Assert.Equal(new[] { "白酒", "医药" }, industry.SelectedValues);
            // A dialog reopened on the committed source shows the custom text again in its custom
            // entry.
            var reopened = new PendingOptionItemVM(industry);
            Assert.Equal("医药", ((CustomPendingOptionExItemVM)reopened.OptionExItems.Last()).CustomText);

            // A single choice keeps one value.
            var board = new PendingOptionItemVM(new StrategyOptionItemVM(options.Single(o => o.Code == "board"), _service));
            board.OptionExItems[0].IsSelected = true;
            board.OptionExItems[1].IsSelected = true;
            board.CommitToSource();
            Assert.Equal(new[] { "创业板" }, board.Source.SelectedValues);
        }

        [Fact]
        public async Task P8_TradingUpdatesRunWhileLoadedAndRestartAfterCleanup()
        {
            var vm = new QuantitativeTradingViewModel(_dialog, _service);
            // OnViewLoaded starts updates that fill logs, orders and positions, and Until waits
            // for all three counts.
            vm.OnViewLoaded();
            await Until(() => vm.LogList.Count == 3 && vm.OrderList.Count == 4 && vm.PositionList.Count == 2);
            // 600519: 200 bought, 100 sold; the rejected order makes no position.
            Assert.Equal(100, vm.PositionList.Single(p => p.Symbol == "600519").Quantity);
            // Cleanup stops the updates; loading the view again must start them anew.
            vm.Cleanup();

            await _service.SaveStrategyAsync("MA3.000333", 2);   // the server logs the save
            vm.OnViewLoaded();
            // A fourth log line, written for the save, shows that the restarted updates fetched
            // fresh data.
            await Until(() => vm.LogList.Count == 4);
            Assert.Contains("000333", vm.LogList[3].Content);
            vm.Cleanup();
        }

        [Fact]
        public async Task ServerErrorsReachTheUserAsMessages()
        {
            // Stopping the server first makes every call from the service fail.
            _server.Stop();
            var vm = new LanrinexMystrategyViewModel(_service, _dialog);
            vm.RefreshCommand.Execute(null);
            // The failed refresh reports exactly one message, with its own prefix.
            await Until(() => _dialog.Messages.Count == 1);
            Assert.StartsWith("加载我的策略失败", _dialog.Messages.Single());

            var trading = new QuantitativeTradingViewModel(_dialog, _service);
            trading.OnViewLoaded();
            // The trading view model adds the second message, with a different prefix.
            await Until(() => _dialog.Messages.Count == 2);
            trading.Cleanup();
            Assert.StartsWith("更新量化交易数据失败", _dialog.Messages.Last());
        }
    }
}
