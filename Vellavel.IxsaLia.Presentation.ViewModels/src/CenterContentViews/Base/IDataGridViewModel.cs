namespace Vellavel.IxsaLia.Presentation.ViewModels.CenterContentViews.Base
{
    /// <summary>
    /// 行情表格的ViewModel：长按方向键时暂不切换合约，松开后切换一次
    /// </summary>
    public interface IDataGridViewModel
    {
        /// <summary>
        /// 为 true 时选中行变化不切换当前合约
        /// </summary>
        bool IgnoreSelectedChanged { get; set; }

        /// <summary>
        /// 把选中行的合约设为当前合约
        /// </summary>
        void OnContractChanged();
    }
}
