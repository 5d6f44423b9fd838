/*
 * Wraps one server-defined StrategyOption for the comparer screen, passing its fixed settings
 * through unchanged and adding the two things the user changes: the selected values and whether
 * the option's popup is open. ValueText is derived from the selected values and is announced again
 * whenever SelectedValues is replaced.
 */
using System.Collections.Generic;
using Vellavel.IxsaLia.Presentation.ViewModels.QuantitativePlatformViewModels.Services;

namespace Vellavel.IxsaLia.Presentation.ViewModels.QuantitativePlatformViewModels
{
    /// <summary>
    /// 策略比较器的一个因子选项及其选中的值。
    /// </summary>
    public class StrategyOptionItemVM : ObservableViewModel
    {
        /// <summary>
        /// Read on every get of the pass-through properties and never changed by this class.
        /// </summary>
        private readonly StrategyOption _option;
        private List<string> _selectedValues = new List<string>();
        private bool _isActive;

        public StrategyOptionItemVM(StrategyOption option, IStrategyDataService dataService)
        {
            _option = option;
            DataService = dataService;
        }

        public string Code
        {
            get { return _option.Code; }
        }

        public string Name
        {
            get { return _option.Name; }
        }

        /// <summary>
        /// 1 浮层，2 对话框，3 搜索窗口（无可选值也能打开）。
        /// </summary>
        public int PopupType
        {
            get { return _option.PopupType; }
        }

        public bool IsPopup
        {
            get { return _option.IsPopup; }
        }

        /// <summary>
        /// 可多选。
        /// </summary>
        public bool IsMultiple
        {
            get { return _option.IsMultiple; }
        }

        /// <summary>
        /// 选项是选股条件（可查看筛选结果）。
        /// </summary>
        public bool IsSelectStock
        {
            get { return _option.IsSelectStock; }
        }

        public StrategyOptionExItem[] OptionExItems
        {
            get { return _option.ExItems; }
        }

        /// <summary>
        /// 选中的值；为空时此因子不参与比较。
        /// </summary>
        public List<string> SelectedValues
        {
            get { return _selectedValues; }
            set
            {
                // Null becomes an empty list, so the field is never null for ValueText or the
                // comparer's Count check. Editing the list in place raises nothing; assign a new
                // list to refresh bindings.
                if (SetProperty(ref _selectedValues, value ?? new List<string>()))
                {
                    OnPropertyChanged(nameof(ValueText));
                }
            }
        }

        public string ValueText
        {
            // For the values A and B this shows A、B; an empty selection shows an empty string.
            get { return string.Join("、", _selectedValues); }
        }

        /// <summary>
        /// 选项的弹出内容正打开（与选项按钮的 IsChecked 双向绑定）。
        /// </summary>
        public bool IsActive
        {
            get { return _isActive; }
            set { SetProperty(ref _isActive, value); }
        }

        /// <summary>
        /// 供编辑副本查筛选结果。
        /// </summary>
        internal IStrategyDataService DataService { get; }
    }
}
