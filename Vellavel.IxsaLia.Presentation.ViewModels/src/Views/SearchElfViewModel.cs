/*
 * Holds the search box state for finding contracts. Each real change to SearchText rescans
 * Contracts in order, replaces Results and preselects the first hit. Each result carries its own
 * GotoCommand, which makes that contract current and announces it through
 * CurrentContractChangedEvent. The class raises its own property changes, and Results always
 * raises HasResults with it.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Runtime.CompilerServices;
using Prism.Commands;
using Vellavel.IxsaLia.DataManager.Apis;
using Vellavel.IxsaLia.Infrastructure.Events;
using Vellavel.IxsaLia.Infrastructure.Events.CustomEvents;
using Vellavel.IxsaLia.Infrastructure.Models;
using Vellavel.IxsaLia.Infrastructure.Models.ContractModels;

namespace Vellavel.IxsaLia.Presentation.ViewModels.Views
{
    /// <summary>
    /// 搜索精灵：按输入的代码或名称查找合约，选中一条即切换到该合约
    /// </summary>
    public class SearchElfViewModel : INotifyPropertyChanged
    {
        private string _searchText = string.Empty;
        /// <summary>
        /// An empty array, not null, so HasResults can read Count before any search.
        /// </summary>
        private IReadOnlyList<SearchElfItem> _results = new SearchElfItem[0];
        private SearchElfItem _currentSelected;

        public event PropertyChangedEventHandler PropertyChanged;

        /// <summary>
        /// 可搜索的合约
        /// </summary>
        public IEnumerable<IContent> Contracts { get; set; }

        /// <summary>
        /// 输入的文本；每次改变都重新查找，并默认选中第一条结果
        /// </summary>
        public string SearchText
        {
            get { return _searchText; }
            set
            {
                // Null counts as empty text, so _searchText is never null.
                value = value ?? string.Empty;
                // Unchanged text skips the rescan and keeps the current selection.
                if (_searchText == value)
                {
                    return;
                }
                _searchText = value;
                OnPropertyChanged();
                Search();
            }
        }

        /// <summary>
        /// 代码以输入开头或名称包含输入（不分大小写）的合约，按 Contracts 的顺序
        /// </summary>
        public IReadOnlyList<SearchElfItem> Results
        {
            get { return _results; }
            private set
            {
                _results = value;
                OnPropertyChanged();
                OnPropertyChanged(nameof(HasResults));
            }
        }

        /// <summary>
        /// 有结果时显示结果列表
        /// </summary>
        public bool HasResults => _results.Count > 0;

        /// <summary>
        /// 选中的结果，回车时跳转到它
        /// </summary>
        public SearchElfItem CurrentSelected
        {
            get { return _currentSelected; }
            set
            {
                _currentSelected = value;
                OnPropertyChanged();
            }
        }

        private void Search()
        {
            // Text made only of spaces clears the results just as empty text does.
            var text = _searchText.Trim();
            var results = new List<SearchElfItem>();
            // Contracts is read only here, so assigning a new collection does not refresh Results
            // until the text changes.
            if (text.Length > 0 && Contracts != null)
            {
                foreach (var contract in Contracts)
                {
                    // Example: "60" matches a symbol that starts with 60 but not one that only
                    // contains it, while a name matches on any substring; a null name leaves the
                    // symbol as the only test.
                    if (contract.Symbol.StartsWith(text, StringComparison.OrdinalIgnoreCase)
                        || (contract.ContractName != null && contract.ContractName.Contains(text, StringComparison.OrdinalIgnoreCase)))
                    {
                        results.Add(CreateItem(contract));
                    }
                }
            }
            Results = results;
            // Null when there are no hits, so no selection from earlier results survives.
            CurrentSelected = results.FirstOrDefault();
        }

        private static SearchElfItem CreateItem(IContent contract)
        {
            // The command captures this contract, so each row jumps to its own item.
            return new SearchElfItem
            {
                Key = contract.Symbol,
                Middle = contract.ContractName,
                Content = contract,
                GotoCommand = new DelegateCommand(() => Goto(contract))
            };
        }

        /// <summary>
        /// 把合约设为当前合约并发布 CurrentContractChangedEvent
        /// </summary>
        private static void Goto(IContent contract)
        {
            // Set before publishing, so handlers that read the UI service already see the new
            // contract.
            ApiBase.UiService.CurrentContract = contract;
            EventAggregator.Instance.GetEvent<CurrentContractChangedEvent>().Publish(contract);
        }

        private void OnPropertyChanged([CallerMemberName] string propertyName = null)
        {
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
        }
    }
}
