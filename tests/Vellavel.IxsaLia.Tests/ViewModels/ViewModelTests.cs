/*
 * Covers how the current contract is chosen and announced, and the order of exit actions.
 * CurrentContractTests installs a recording UiService as ApiBase.UiService and subscribes to
 * CurrentContractChangedEvent. Each test can then check both the contract that became current and
 * every contract published, and Dispose undoes both. UserCommonTests checks that registered exit
 * actions run in registration order and only on the first run.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Vellavel.IxsaLia.DataManager.Apis;
using Vellavel.IxsaLia.Infrastructure.Events;
using Vellavel.IxsaLia.Infrastructure.Events.Base;
using Vellavel.IxsaLia.Infrastructure.Events.CustomEvents;
using Vellavel.IxsaLia.Infrastructure.Interfaces.Services;
using Vellavel.IxsaLia.Infrastructure.Models.ContractModels;
using Vellavel.IxsaLia.Presentation.ViewModels.CenterContentViews.StockGridModules;
using Vellavel.IxsaLia.Presentation.ViewModels.Common;
using Vellavel.IxsaLia.Presentation.ViewModels.Views;
using Xunit;

namespace Vellavel.IxsaLia.Tests.ViewModels
{
    /// <summary>
    /// The current contract (ApiBase.UiService and CurrentContractChangedEvent) is shared state, so
    /// these tests run one at a time.
    /// </summary>
    [Collection("CurrentContract")]
    public class CurrentContractTests : IDisposable
    {
        private readonly UiService _ui = new UiService();
        private readonly List<IContent> _published = new List<IContent>();

        public CurrentContractTests()
        {
            ApiBase.UiService = _ui;
            // The subscription is held strongly and runs on the publisher thread, so each publish
            // reaches _published at once and the handler cannot be collected during a test.
            EventAggregator.Instance.GetEvent<CurrentContractChangedEvent>()
                .Subscribe(OnContractChanged, ThreadOption.PublisherThread, true, null);
        }

        public void Dispose()
        {
            // Unsubscribing keeps this instance from receiving publishes made by later tests.
            EventAggregator.Instance.GetEvent<CurrentContractChangedEvent>().Unsubscribe(OnContractChanged);
            ApiBase.UiService = null;
        }

        private void OnContractChanged(IContent contract)
        {
            _published.Add(contract);
        }

        [Fact]
        public void SearchElf_FiltersBySymbolPrefixOrName_AndSelectsTheFirst()
        {
            var vm = new SearchElfViewModel
            {
                Contracts = new[] { new Contract("600000", "浦发银行"), new Contract("000001", "平安银行"), new Contract("600036", "招商银行") }
            };

            // The symbol prefix "600" matches two contracts, kept in input order, and the first
            // becomes selected.
            vm.SearchText = "600";
            Assert.Equal(new[] { "600000", "600036" }, vm.Results.Select(r => r.Key));
            Assert.Same(vm.Results[0], vm.CurrentSelected);

            // Name text matches as well, here one contract only.
            vm.SearchText = "平安";
            Assert.Equal("000001", Assert.Single(vm.Results).Key);

            // Whitespace-only text clears both the results and the selection.
            vm.SearchText = " ";
            Assert.False(vm.HasResults);
            Assert.Null(vm.CurrentSelected);
        }

        [Fact]
        public void SearchElf_Goto_MakesTheChosenContractCurrent()
        {
            var chosen = new Contract("600036", "招商银行");
            var vm = new SearchElfViewModel { Contracts = new[] { new Contract("600000", "浦发银行"), chosen } };
            vm.SearchText = "招商";

            // GotoCommand takes the selection's key and middle text; the chosen contract becomes
            // current and is published once.
            vm.CurrentSelected.GotoCommand.Execute(new List<string> { vm.CurrentSelected.Key, vm.CurrentSelected.Middle });

            Assert.Same(chosen, _ui.CurrentContract);
            Assert.Same(chosen, Assert.Single(_published));
        }

        [Fact]
        public void Grids_SelectionMakesTheRowCurrent_OnceAfterAHeldKey()
        {
            var first = new Contract("600000", "浦发银行");
            var last = new Contract("600036", "招商银行");
            var vm = new BeltevelDataGridViewModel("StockQuotation");

            // SetSelectEntity makes the row current and publishes it at once.
            vm.SetSelectEntity(first);
            Assert.Same(first, _ui.CurrentContract);

            // While an arrow key is held, rows selected in the grid (SelectedItem bound to SelectedRow, as in the
            // other four grids) pass by without becoming current; key-up reports the last.
            vm.IgnoreSelectedChanged = true;
            vm.SelectedRow = new Contract("000001", "平安银行");
            vm.SelectedRow = last;
            Assert.Same(first, _ui.CurrentContract);
            // OnContractChanged applies the last row held in SelectedRow, so the row in between is
            // never published.
            vm.OnContractChanged();

            Assert.Same(last, _ui.CurrentContract);
            // Exactly two publishes: the first selection and the row reported on key-up.
            Assert.Equal(new IContent[] { first, last }, _published);
        }

        private sealed class Contract : IContent
        {
            public Contract(string symbol, string name)
            {
                Symbol = symbol;
                ContractName = name;
            }

            public string Symbol { get; }
            public string ContractName { get; }
            /// <summary>
            /// A fixed market is enough, since the tests compare contracts by reference.
            /// </summary>
            public string Market => "SH";
        }

        private sealed class UiService : IUiService
        {
            public IContent CurrentContract { get; set; }

            /// <summary>
            /// Messages are ignored; only CurrentContract matters here.
            /// </summary>
            public void ShowEx(string message)
            {
            }
        }
    }

    public class UserCommonTests
    {
        [Fact]
        public void BeginExitActions_RunInOrder_Once()
        {
            var calls = new List<int>();
            UserCommon.SetBeginExitAction(() => calls.Add(1));
            UserCommon.SetBeginExitAction(() => calls.Add(2));

            // The second call checks that the actions do not run again; the log must hold each
            // action once, in registration order.
            UserCommon.RunBeginExitActions();
            UserCommon.RunBeginExitActions();

            Assert.Equal(new[] { 1, 2 }, calls);
        }
    }
}
