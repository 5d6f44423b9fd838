/*
 * Tests the view models behind the backtest and factor search windows against the service supplied
 * by the base test class. The backtest test loads a result, saves a strategy and finds it in the
 * service's strategy list, then checks that a refused save returns false with a message. The
 * search test wraps the "area" option, polls for results that arrive without being awaited, and
 * checks that chosen values reach the option only on commit. Picking twice on the "board" option
 * leaves only the later value.
 */
using System;
using System.Linq;
using System.Threading.Tasks;
using Vellavel.IxsaLia.Presentation.ViewModels.QuantitativePlatformViewModels;
using Vellavel.IxsaLia.Tests.QuantitativePlatform;
using Vellavel.IxsaLia.Views.QuantitativePlatform;
using Xunit;

namespace Vellavel.IxsaLia.Tests.Views
{
    /// <summary>
    /// The WPF-free parts of 回测分析 and the factor search window, against the stand-in server on a free
    /// loopback port.
    /// </summary>
    public class BacktestAndSearchTests : StandInServerTests
    {
        [Fact]
        public async Task P3_BacktestShowsAgainstBenchmarkAndSaveStoresTheStrategy()
        {
            var vm = new StrategyBacktestingViewModel(_service);
            await vm.LoadAsync("MA5.600519", "中证500");
            Assert.Equal("MA5.600519", vm.Result.SignCode);
            Assert.Equal(30, vm.Result.Points.Count);
            Assert.Null(vm.Message);

            // The second argument comes back as StrategyType, which the next assertion checks.
            Assert.True(await vm.SaveAsync("MA3.600036", 2));
            Assert.Contains(await _service.GetMyStrategiesAsync(), s => s.SignCode == "MA3.600036" && s.StrategyType == 2);

            // A refused save reports and says so, so the window stays open.
            Assert.False(await vm.SaveAsync("none", 2));
            Assert.StartsWith("保存策略失败", vm.Message);
        }

        [Fact]
        public async Task P4_SearchWindowFindsValuesAndCommitsTheChosenOnes()
        {
            var options = await _service.GetStrategyOptionsAsync();
            var area = new StrategyOptionItemVM(options.Single(o => o.Code == "area"), _service);
            var vm = new StrategySearchOptionViewModel(area, _service);
            // Results fill in asynchronously, so the test polls until all four values appear.
            await Until(() => vm.Results.Count == 4);

            vm.Keyword = "广";
            await Until(() => vm.Results.Count == 1);
            vm.ChooseCommand.Execute("广东");
            vm.ChooseCommand.Execute("四川");
            vm.RemoveCommand.Execute("四川");
            // Choices stay in the window's own list until CommitToSource copies them to the
            // option.
            Assert.Empty(area.SelectedValues);
            Assert.Same(area, vm.CommitToSource());
            Assert.Equal(new[] { "广东" }, area.SelectedValues);

            // A single choice replaces the chosen value.
            var board = new StrategySearchOptionViewModel(new StrategyOptionItemVM(options.Single(o => o.Code == "board"), _service), null);
            board.ChooseCommand.Execute("主板");
            board.ChooseCommand.Execute("创业板");
            Assert.Equal(new[] { "创业板" }, board.Chosen);
        }

        /// <summary>
        /// Checks every 20 ms for up to 250 tries, about five seconds. The final assertion makes a
        /// timeout fail the test instead of passing silently.
        /// </summary>
        private static async Task Until(Func<bool> condition)
        {
            for (int i = 0; i < 250 && !condition(); i++)
            {
                await Task.Delay(20);
            }
            Assert.True(condition());
        }
    }
}
