/*
 * Editable copy of one factor option. The constructor rebuilds the source's values as a tree of
 * item view models, marks the ones already chosen and keeps the tree's leaves. Ticking changes
 * only the copy; GetSelectedValues turns the selected leaves into the list used for the stock
 * preview and, on CommitToSource, to overwrite the source's selection. For a single-choice option,
 * every leaf is watched so that selecting one clears the rest.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Linq;
using System.Threading.Tasks;

namespace Vellavel.IxsaLia.Presentation.ViewModels.QuantitativePlatformViewModels
{
    /// <summary>
    /// 因子选项的编辑副本：在它上面勾选，CommitToSource 才写回 Source。
    /// </summary>
    public class PendingOptionItemVM : ObservableViewModel
    {
        /// <summary>
        /// Every item without children, the custom one included.
        /// </summary>
        private readonly PendingOptionExItemVM[] _leaves;
        private string _message;

        public PendingOptionItemVM(StrategyOptionItemVM source)
        {
            Source = source;
            // A null OptionExItems gives an empty tree. Create reads Source, so Source must be
            // assigned first.
            OptionExItems = (source.OptionExItems ?? new StrategyOptionExItem[0]).Select(Create).ToArray();
            // Flatten yields every node, groups included, and the filter keeps the selectable
            // leaves. Example: group A holding a1 and a2, plus leaf b, gives a1, a2, b.
            _leaves = Flatten(OptionExItems).Where(i => !i.HasChildren).ToArray();

            // A selected value that none of the listed values has is the custom one.
            var custom = _leaves.OfType<CustomPendingOptionExItemVM>().FirstOrDefault();
            if (custom != null)
            {
                // Example: leaves x and y plus the custom one, with SelectedValues y and z. z
                // matches no listed value, so CustomText becomes z and the custom leaf is
                // selected. If every value matches a listed one, CustomText stays null and the
                // leaf stays unselected.
                custom.CustomText = source.SelectedValues.FirstOrDefault(v => _leaves.All(l => l.Value != v));
                custom.IsSelected = custom.CustomText != null;
            }
            // Handlers attach only after the initial selections are set, so restoring several
            // source values does not make them clear each other.
            if (!source.IsMultiple)
            {
                foreach (var leaf in _leaves)
                {
                    leaf.PropertyChanged += OnSingleChoiceLeafChanged;
                }
            }
        }

        /// <summary>
        /// 原选项。
        /// </summary>
        public StrategyOptionItemVM Source { get; }

        public string Name
        {
            get { return Source.Name; }
        }

        public PendingOptionExItemVM[] OptionExItems { get; }

        /// <summary>
        /// 选项是选股条件：可查看按当前勾选筛出的股票。
        /// </summary>
        public bool IsSelectStock
        {
            get { return Source.IsSelectStock; }
        }

        /// <summary>
        /// 按当前勾选筛出的股票。
        /// </summary>
        public ObservableCollection<StockItem> FilterResults { get; } = new ObservableCollection<StockItem>();

        /// <summary>
        /// 筛选失败的说明；成功时为 null。
        /// </summary>
        public string Message
        {
            get { return _message; }
            private set { SetProperty(ref _message, value); }
        }

        /// <summary>
        /// 把勾选的值写回 Source。
        /// </summary>
        public void CommitToSource()
        {
            Source.SelectedValues = GetSelectedValues();
        }

        /// <summary>
        /// 按当前勾选（尚未写回）向服务端筛选股票。
        /// </summary>
        public async Task LoadFilterResultsAsync()
        {
            try
            {
                // Uses the uncommitted selection; null begin and end ask for all quotes, as the
                // service interface defines.
                var condition = new FactorCondition { Code = Source.Code, Values = GetSelectedValues() };
                Replace(FilterResults, await Source.DataService.CompareStocksAsync(new[] { condition }, null, null));
                Message = null;
            }
            catch (Exception ex)
            {
                // Clearing on failure keeps results from an earlier selection from showing beside
                // the error.
                FilterResults.Clear();
                Message = "筛选失败：" + ex.Message;
            }
        }

        private PendingOptionExItemVM Create(StrategyOptionExItem item)
        {
            // A custom item takes neither the source's value nor its children; the constructor
            // fills in its text afterwards.
            if (item.IsCustom)
            {
                return new CustomPendingOptionExItemVM(item.Name, Source.IsMultiple);
            }
            var children = (item.Children ?? new StrategyOptionExItem[0]).Select(Create).ToArray();
            return new PendingOptionExItemVM(item.Name, item.Value, Source.IsMultiple, Source.SelectedValues.Contains(item.Value), children);
        }

        private static IEnumerable<PendingOptionExItemVM> Flatten(IEnumerable<PendingOptionExItemVM> items)
        {
            // Pre-order and recursive: each node comes before its descendants, at any depth.
            return items.SelectMany(i => new[] { i }.Concat(Flatten(i.Children)));
        }

        private List<string> GetSelectedValues()
        {
            // Custom text is trimmed, empty values are dropped and duplicates are merged in leaf
            // order. Example: a selected x plus custom text " x " gives a single x.
            return _leaves.Where(l => l.IsSelected)
                .Select(l => l is CustomPendingOptionExItemVM custom ? custom.CustomText?.Trim() : l.Value)
                .Where(v => !string.IsNullOrEmpty(v))
                .Distinct()
                .ToList();
        }

        /// <summary>
        /// With a single choice, selecting one value clears the others.
        /// </summary>
        private void OnSingleChoiceLeafChanged(object sender, PropertyChangedEventArgs e)
        {
            // Only a leaf turning selected acts. The deselections below re-enter here and return
            // at this check, so the cascade stops after one pass.
            if (e.PropertyName != nameof(PendingOptionExItemVM.IsSelected) || !((PendingOptionExItemVM)sender).IsSelected)
            {
                return;
            }
            foreach (var leaf in _leaves.Where(l => l != sender))
            {
                leaf.IsSelected = false;
            }
        }
    }
}
