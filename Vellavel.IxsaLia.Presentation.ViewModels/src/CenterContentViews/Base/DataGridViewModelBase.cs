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
            if (!(_selectedEntity is IContent contract))
            {
                return;
            }
            ApiBase.UiService.CurrentContract = contract;
            EventAggregator.Instance.GetEvent<CurrentContractChangedEvent>().Publish(contract);
        }
    }
}
