/*
 * Drives the strategy comparer screen. The constructor starts loading factor options from the data
 * service. Each option the user gives values to is written into _factors, and a comparison follows
 * that sends every factor's code and values with the date range and puts the matching stocks into
 * Stocks. A pending type-1 sync fill is taken right after the options load, or on the UI thread
 * once options exist if it arrives later; its parameters select option values the same way.
 * PutFactor keeps an option in _factors while it has values and drops it when it has none.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Threading.Tasks;
using System.Windows.Input;
using Prism.Commands;
using Vellavel.IxsaLia.Core;
using Vellavel.IxsaLia.Infrastructure.Plugins;
using Vellavel.IxsaLia.Presentation.ViewModels.Common.Dialog;
using Vellavel.IxsaLia.Presentation.ViewModels.QuantitativePlatformViewModels.Services;

namespace Vellavel.IxsaLia.Presentation.ViewModels.QuantitativePlatformViewModels
{
    /// <summary>
    /// 策略比较器：选因子组成策略，比较满足全部因子的股票在区间内的涨跌幅。
    /// </summary>
    public class StrategyQuantificationPlatformViewModel : ObservableViewModel
    {
        /// <summary>
        /// 策略比较器的策略类型，也是它取的同步填充的 Type。
        /// </summary>
        public const int ComparerStrategyType = 1;

        private readonly IStrategyDataService _dataService;
        private readonly IDialogManager _dialogManager;
        /// <summary>
        /// 已加入策略的因子。
        /// </summary>
        private readonly List<StrategyOptionItemVM> _factors = new List<StrategyOptionItemVM>();
        /// <summary>
        /// The start is one year back plus a day, so the range covers one year without counting the
        /// same calendar day at both ends.
        /// </summary>
        private DateTime _startDate = DateTime.Today.AddYears(-1).AddDays(1);
        private DateTime _endDate = DateTime.Today;

        /// <param name="dataService">may be null: nothing loads</param>
        /// <param name="dialogManager">may be null: messages are dropped</param>
        public StrategyQuantificationPlatformViewModel(IStrategyDataService dataService, IDialogManager dialogManager)
        {
            _dataService = dataService;
            _dialogManager = dialogManager;
            AddFactorCommand = new DelegateCommand<StrategyOptionItemVM>(AddFactor);
            // The task is discarded; CompareAsync catches and reports its own service errors.
            CompareCommand = new DelegateCommand(() => _ = CompareAsync());
            // A fill stored while the options are shown is applied on the UI thread; one stored earlier is
            // taken once they are loaded.
            SyncStrategyFillManager.Instance.FillDataChanged += type =>
            {
                if (type == ComparerStrategyType)
                {
                    // Marshalled to the main dispatcher because ApplyFill changes option values
                    // and the bound collections.
                    ServiceManager.MainDispatcher.BeginInvoke(VDispatcherPriority.Normal, () =>
                    {
                        // With no options yet, every parameter would fail to match, so the fill
                        // stays stored for the call at the end of LoadOptionsAsync.
                        if (Options.Count > 0)
                        {
                            ApplyFill();
                        }
                    });
                }
            };
            // The constructor returns before the options arrive; LoadOptionsAsync reports its own
            // errors.
            _ = LoadOptionsAsync();
        }

        /// <summary>
        /// 全部因子选项。
        /// </summary>
        public ObservableCollection<StrategyOptionItemVM> Options { get; } = new ObservableCollection<StrategyOptionItemVM>();

        /// <summary>
        /// 满足全部因子的股票及其区间涨跌幅（UpDownRateData）。
        /// </summary>
        public ObservableCollection<StockItem> Stocks { get; } = new ObservableCollection<StockItem>();

        public DateTime StartDate
        {
            get { return _startDate; }
            set { SetProperty(ref _startDate, value); }
        }

        public DateTime EndDate
        {
            get { return _endDate; }
            set { SetProperty(ref _endDate, value); }
        }

        /// <summary>
        /// 参数为写回后的 StrategyOptionItemVM：有选中值时加入（或更新）策略的因子，没有时移出；然后重新比较。
        /// </summary>
        public ICommand AddFactorCommand { get; }

        /// <summary>
        /// 按当前因子和日期比较。
        /// </summary>
        public ICommand CompareCommand { get; }

        /// <summary>
        /// 选项有可选的值（搜索窗口 PopupType 3 总有）时才能打开。
        /// </summary>
        public bool CanOptionView(StrategyOptionItemVM item)
        {
            // Example: a PopupType 1 option with null or empty ExItems gives false, and the same
            // option with two ExItems gives true.
            return item != null && (item.PopupType == 3 || (item.OptionExItems?.Length ?? 0) > 0);
        }

        private void AddFactor(StrategyOptionItemVM item)
        {
            if (item == null)
            {
                return;
            }
            PutFactor(item);
            _ = CompareAsync();
        }

        private void PutFactor(StrategyOptionItemVM item)
        {
            if (item.SelectedValues.Count == 0)
            {
                _factors.Remove(item);
            }
            else if (!_factors.Contains(item))
            {
                _factors.Add(item);
            }
        }

        private async Task CompareAsync()
        {
            if (_dataService == null)
            {
                return;
            }
            try
            {
                // With no factors, an empty condition list is still sent.
                var conditions = _factors.Select(f => new FactorCondition { Code = f.Code, Values = f.SelectedValues }).ToList();
                Replace(Stocks, await _dataService.CompareStocksAsync(conditions, StartDate, EndDate));
            }
            catch (Exception ex)
            {
                // Clearing keeps results from earlier factors from looking like an answer to the
                // current ones.
                Stocks.Clear();
                _dialogManager?.ShowMessage("策略比较失败：" + ex.Message);
            }
        }

        private async Task LoadOptionsAsync()
        {
            if (_dataService == null)
            {
                return;
            }
            try
            {
                var options = await _dataService.GetStrategyOptionsAsync();
                // Each load creates new VMs with empty selections.
                Replace(Options, options.Select(o => new StrategyOptionItemVM(o, _dataService)));
            }
            catch (Exception ex)
            {
                _dialogManager?.ShowMessage("加载因子失败：" + ex.Message);
                // Returning skips ApplyFill, so a pending fill is not taken.
                return;
            }
            ApplyFill();
        }

        /// <summary>
        /// Takes the pending Type-1 fill, if any: each entry's parameters name options (by code) and their
        /// values, comma-separated; those become the factors, then the stocks are compared.
        /// </summary>
        private void ApplyFill()
        {
            var fill = SyncStrategyFillManager.Instance.TakeFillData(ComparerStrategyType);
            if (fill == null)
            {
                return;
            }
            // Parameters from all entries are merged; if two entries name the same code, the later
            // one replaces the earlier selection.
            foreach (var parameter in fill.Strategies.Where(s => s.Parameters != null).SelectMany(s => s.Parameters))
            {
                var option = Options.FirstOrDefault(o => o.Code == parameter.Key);
                if (option != null)
                {
                    // Example: " A, B,,C " becomes A, B and C; a null or blank value becomes an
                    // empty list, which PutFactor treats as removing that factor.
                    option.SelectedValues = (parameter.Value ?? string.Empty).Split(',').Select(v => v.Trim()).Where(v => v.Length > 0).ToList();
                    PutFactor(option);
                }
            }
            // One comparison runs after all parameters are applied, even when no key matched an
            // option.
            _ = CompareAsync();
        }
    }
}
