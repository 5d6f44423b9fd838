/*
 * Makes a grid's selected row the application's current contract. The bound SelectedRow setter
 * records the row and, unless IgnoreSelectedChanged is set, calls OnContractChanged. That sets
 * ApiBase.UiService.CurrentContract and publishes CurrentContractChangedEvent. While the flag is
 * set, selections are only recorded, and a later explicit OnContractChanged applies the last one.
 */
using System.Collections.ObjectModel;
using Vellavel.IxsaLia.DataManager.Apis;
using Vellavel.IxsaLia.Infrastructure.Events;
using Vellavel.IxsaLia.Infrastructure.Events.CustomEvents;
using Vellavel.IxsaLia.Infrastructure.Models.ContractModels;

namespace Vellavel.IxsaLia.Presentation.ViewModels.CenterContentViews.Base
{
    /// <summary>
    /// 行情表格ViewModel的公共部分：选中一行即把它的合约设为当前合约
    /// </summary>
    public abstract class DataGridViewModelBase : IDataGridViewModel
    {
        private object _selectedEntity;

        public bool IgnoreSelectedChanged { get; set; }

        /// <summary>
        /// 表格的行（合约），由使用表格的一方填充
        /// </summary>
        public ObservableCollection<IContent> Rows { get; } = new ObservableCollection<IContent>();

        /// <summary>
        /// 表格的选中行（绑定 SelectedItem），经 SetSelectEntity 交给ViewModel
        /// </summary>
        public object SelectedRow
        {
            get => _selectedEntity;
            set => SetSelectEntity(value);
        }

        /// <summary>
        /// 记下选中的行；IgnoreSelectedChanged 为 false 时立即切换当前合约
        /// </summary>
        public void SetSelectEntity(object entity)
        {
            _selectedEntity = entity;
            if (!IgnoreSelectedChanged)
            {
                OnContractChanged();
            }
        }

        /// <summary>
        /// 选中行是合约时，设为当前合约并发布 CurrentContractChangedEvent
        /// </summary>
        public void OnContractChanged()
        {
            // A row that is not an IContent, or null after the selection clears, leaves the
            // current contract as it was and publishes nothing.
            if (!(_selectedEntity is IContent contract))
            {
                return;
            }
            ApiBase.UiService.CurrentContract = contract;
            EventAggregator.Instance.GetEvent<CurrentContractChangedEvent>().Publish(contract);
        }
    }
}
