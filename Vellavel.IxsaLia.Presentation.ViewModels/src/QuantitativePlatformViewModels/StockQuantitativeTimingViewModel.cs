/*
 * Drives the strategy scorer. The user finds a stock through search suggestions, and the scores of
 * the strategies for that stock, date range and capital replace the Scores list. Construction
 * starts loading benchmark indexes, saved strategies and any pending scorer fill, and later fills
 * announced by SyncStrategyFillManager are applied on the main dispatcher. Choosing a score raises
 * BacktestViewEventArgs for the view, which reports a saved strategy back through
 * OnStrategySavedCommand. Async work is started without awaiting, and service failures are caught
 * and shown through the dialog manager.
 */
using System;
using System.Collections.ObjectModel;
using System.Linq;
using System.Threading.Tasks;
using System.Windows.Input;
using Prism.Commands;
using Vellavel.IxsaLia.Core;
using Vellavel.IxsaLia.Infrastructure.Models;
using Vellavel.IxsaLia.Infrastructure.Models.ContractModels;
using Vellavel.IxsaLia.Infrastructure.Plugins;
using Vellavel.IxsaLia.Presentation.ViewModels.Common;
using Vellavel.IxsaLia.Presentation.ViewModels.Common.Dialog;
using Vellavel.IxsaLia.Presentation.ViewModels.QuantitativePlatformViewModels.Services;

namespace Vellavel.IxsaLia.Presentation.ViewModels.QuantitativePlatformViewModels
{
    /// <summary>
    /// 策略评分器：选一只股票，按区间和本金给各策略评分；选中的策略请求打开回测分析。
    /// </summary>
    public class StockQuantitativeTimingViewModel : ObservableViewModel, IViewModelEventSource
    {
        /// <summary>
        /// 策略评分器的策略类型，也是它取的同步填充的 Type。
        /// </summary>
        public const int ScorerStrategyType = 2;

        private readonly IStrategyDataService _dataService;
        private readonly IDialogManager _dialogManager;
        private string _searchText;
        private SearchElfItem _selectedSuggest;
        private IContent _selectedStock;
        /// <summary>
        /// Defaults are read once at construction: from one month back up to today.
        /// </summary>
        private DateTime _beginDate = DateTime.Today.AddMonths(-1);
        private DateTime _endDate = DateTime.Today;
        private double _capital = 100000;
        /// <summary>
        /// Set by InitializeAsync, which prefers the index named 沪深300 and otherwise takes the
        /// first.
        /// </summary>
        private CompareIndexItem _selectedCompareIndex;

        /// <param name="dataService">may be null: nothing loads</param>
        /// <param name="dialogManager">may be null: messages are dropped</param>
        public StockQuantitativeTimingViewModel(IStrategyDataService dataService, IDialogManager dialogManager)
        {
            _dataService = dataService;
            _dialogManager = dialogManager;
            // Started without awaiting; ScoreAsync catches service errors itself.
            ScoreCommand = new DelegateCommand(() => _ = ScoreAsync());
            // The bound parameter must be a StrategyScoreItem; RequestBacktest ignores null.
            BacktestCommand = new DelegateCommand<StrategyScoreItem>(RequestBacktest);
            OnStrategySavedCommand = new DelegateCommand(() => _ = LoadSavedStrategiesAsync());
            // A fill stored while this view model exists is applied on the UI thread.
            SyncStrategyFillManager.Instance.FillDataChanged += type =>
            {
                // Fills of any other type are ignored here.
                if (type == ScorerStrategyType)
                {
                    // ApplyFillAsync sets bound properties and collections, so it is queued on the
                    // main dispatcher instead of running on the thread that raised the event.
                    ServiceManager.MainDispatcher.BeginInvoke(VDispatcherPriority.Normal, () => _ = ApplyFillAsync());
                }
            };
            // Not awaited: the constructor returns before the indexes, saved strategies or a
            // pending fill are loaded.
            _ = InitializeAsync();
        }

        /// <summary>
        /// 请求视图打开回测分析（BacktestViewEventArgs），可能在任意线程。
        /// </summary>
        public event Action<object> ViewModelEventRaised;

        /// <summary>
        /// 搜索框的文本；改变时查找代码或名称含它的股票作为建议。
        /// </summary>
        public string SearchText
        {
            get { return _searchText; }
            set
            {
                // SetProperty returns false for unchanged text, so setting the same value starts
                // no search.
                if (SetProperty(ref _searchText, value))
                {
                    // Each change starts its own search, so several can be in flight at once.
                    _ = SearchAsync(value);
                }
            }
        }

        public ObservableCollection<SearchElfItem> Suggestions { get; } = new ObservableCollection<SearchElfItem>();

        public SearchElfItem SelectedSuggest
        {
            get { return _selectedSuggest; }
            set { SetProperty(ref _selectedSuggest, value); }
        }

        /// <summary>
        /// 选中的股票；null 表示未选。
        /// </summary>
        public IContent SelectedStock
        {
            get { return _selectedStock; }
            set { SetProperty(ref _selectedStock, value); }
        }

        public DateTime BeginDate
        {
            get { return _beginDate; }
            set { SetProperty(ref _beginDate, value); }
        }

        public DateTime EndDate
        {
            get { return _endDate; }
            set { SetProperty(ref _endDate, value); }
        }

        /// <summary>
        /// 本金。
        /// </summary>
        public double Capital
        {
            get { return _capital; }
            set { SetProperty(ref _capital, value); }
        }

        /// <summary>
        /// 回测的对比基准。
        /// </summary>
        public CompareIndexItem SelectedCompareIndex
        {
            get { return _selectedCompareIndex; }
            set { SetProperty(ref _selectedCompareIndex, value); }
        }

        /// <summary>
        /// 各策略在所选股票上的评分，高者在前。
        /// </summary>
        public ObservableCollection<StrategyScoreItem> Scores { get; } = new ObservableCollection<StrategyScoreItem>();

        /// <summary>
        /// 已保存的策略（我的策略）。
        /// </summary>
        public ObservableCollection<MyStrategyItem> SavedStrategies { get; } = new ObservableCollection<MyStrategyItem>();

        /// <summary>
        /// 按当前股票、日期和本金重新评分。
        /// </summary>
        public ICommand ScoreCommand { get; }

        /// <summary>
        /// 参数为 StrategyScoreItem：请求打开它的回测分析。
        /// </summary>
        public ICommand BacktestCommand { get; }

        /// <summary>
        /// 回测分析里保存了策略之后：刷新已保存的策略。
        /// </summary>
        public ICommand OnStrategySavedCommand { get; }

        /// <summary>
        /// 选中一只股票（搜索建议的 Content）并评分。
        /// </summary>
        public void OnStockSelected(IContent content)
        {
            // Set before ScoreAsync, which reads SelectedStock once when it starts.
            SelectedStock = content;
            _ = ScoreAsync();
        }

        private async Task InitializeAsync()
        {
            if (_dataService == null)
            {
                return;
            }
            try
            {
                var indexes = await _dataService.GetCompareIndexesAsync();
                // An empty index list leaves the benchmark null. A failure here is shown, but
                // loading continues below.
                SelectedCompareIndex = indexes.FirstOrDefault(i => i.Name == "沪深300") ?? indexes.FirstOrDefault();
            }
            catch (Exception ex)
            {
                _dialogManager?.ShowMessage("加载基准指数失败：" + ex.Message);
            }
            // Saved strategies load before the pending fill is applied, whether or not the index
            // step failed.
            await LoadSavedStrategiesAsync();
            await ApplyFillAsync();
        }

        private async Task SearchAsync(string keyword)
        {
            if (_dataService == null)
            {
                return;
            }
            try
            {
                // Example: typing 60 and then 600 quickly starts two searches. If the answer for
                // 60 returns last, its keyword differs from SearchText and it is discarded.
                var stocks = await _dataService.SearchStocksAsync(keyword);
                // An answer to text the user has already changed is dropped.
                if (keyword == SearchText)
                {
                    // Each suggestion shows the symbol and contract name; Content keeps the stock
                    // for OnStockSelected.
                    Replace(Suggestions, stocks.Select(s => new SearchElfItem { Key = s.Symbol, Middle = s.ContractName, Content = s }));
                }
            }
            catch (Exception ex)
            {
                _dialogManager?.ShowMessage("搜索股票失败：" + ex.Message);
            }
        }

        private async Task ScoreAsync()
        {
            // Captured once, so scores that arrive after the selection has moved still belong to
            // the captured stock.
            var stock = SelectedStock;
            if (_dataService == null || stock == null)
            {
                // Clearing avoids showing another stock's scores when nothing can be scored.
                Scores.Clear();
                return;
            }
            try
            {
                // The server's order is kept; the interface documents it as highest first.
                Replace(Scores, await _dataService.GetStrategyScoresAsync(stock.Symbol, BeginDate, EndDate, Capital));
            }
            catch (Exception ex)
            {
                Scores.Clear();
                _dialogManager?.ShowMessage("策略评分失败：" + ex.Message);
            }
        }

        private void RequestBacktest(StrategyScoreItem score)
        {
            if (score != null)
            {
                // The strategy type is always ScorerStrategyType here; subscribers pick this event
                // out by its argument type.
                ViewModelEventRaised?.Invoke(new BacktestViewEventArgs { SignCode = score.SignCode, StrategyType = ScorerStrategyType });
            }
        }

        private async Task LoadSavedStrategiesAsync()
        {
            if (_dataService == null)
            {
                return;
            }
            try
            {
                // Replaces the whole list; on failure the previous list stays.
                Replace(SavedStrategies, await _dataService.GetMyStrategiesAsync());
            }
            catch (Exception ex)
            {
                _dialogManager?.ShowMessage("加载已保存的策略失败：" + ex.Message);
            }
        }

        /// <summary>
        /// Takes the pending Type-2 fill, if any, and scores the stock of its first entry.
        /// </summary>
        private async Task ApplyFillAsync()
        {
            if (_dataService == null)
            {
                return;
            }
            // Null-conditional steps turn a missing fill, a null entry list or an empty one into
            // null; only the first entry is used.
            var entry = SyncStrategyFillManager.Instance.TakeFillData(ScorerStrategyType)?.Strategies?.FirstOrDefault();
            if (entry == null)
            {
                return;
            }
            try
            {
                // SearchStocksAsync matches codes or names containing the text, so only a stock
                // whose Symbol equals the entry's exactly is taken, the first such one.
                var stock = (await _dataService.SearchStocksAsync(entry.Symbol)).FirstOrDefault(s => s.Symbol == entry.Symbol);
                if (stock == null)
                {
                    // Nothing is scored, and the current selection stays.
                    _dialogManager?.ShowMessage("没有找到股票 " + entry.Symbol);
                    return;
                }
                SelectedStock = stock;
                // The box shows the stock without searching for suggestions.
                _searchText = stock.Symbol;
                // Needed because the field was written directly; without it the bound box keeps
                // its old text.
                OnPropertyChanged(nameof(SearchText));
                // Awaited to keep the order of steps; a scoring failure is reported by ScoreAsync
                // itself, not by the catch below.
                await ScoreAsync();
            }
            catch (Exception ex)
            {
                _dialogManager?.ShowMessage("填充策略评分器失败：" + ex.Message);
            }
        }
    }
}
