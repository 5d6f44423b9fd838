/*
 * Backs the dialog for pasting or editing sync-strategy JSON. Apply parses the current text with
 * SyncStrategyFillManager.TryParseSyncJson. On success it publishes the parsed model through the
 * shared event aggregator; on failure it shows a message and publishes nothing.
 */
using System.Windows.Input;
using Prism.Commands;
using Vellavel.IxsaLia.Infrastructure.Events;
using Vellavel.IxsaLia.Infrastructure.Events.CustomEvents;
using Vellavel.IxsaLia.Infrastructure.Models.WebResponseModels.QuantitativePlatform;
using Vellavel.IxsaLia.Infrastructure.Plugins;
using Vellavel.IxsaLia.Presentation.ViewModels.Common.Dialog;

namespace Vellavel.IxsaLia.Presentation.ViewModels.QuantitativePlatformViewModels
{
    /// <summary>
    /// 编辑同步策略 JSON；应用时与交易模块的填充一样发布 SyncStrategyEvent。
    /// </summary>
    public class UserEditQuantJsonViewModel : ObservableViewModel
    {
        private readonly IDialogManager _dialogManager;
        private string _jsonText;

        /// <param name="dialogManager">may be null: messages are dropped</param>
        public UserEditQuantJsonViewModel(IDialogManager dialogManager)
        {
            _dialogManager = dialogManager;
            ApplyCommand = new DelegateCommand(Apply);
        }

        /// <summary>
        /// 输入框 SyncJsonInput 的内容（粘贴的同步行已去掉前缀）。
        /// </summary>
        public string JsonText
        {
            get { return _jsonText; }
            set { SetProperty(ref _jsonText, value); }
        }

        /// <summary>
        /// 解析 JsonText，发布给量化平台页（按 Type 填充策略比较器或策略评分器）；无法解析时提示。
        /// </summary>
        public ICommand ApplyCommand { get; }

        private void Apply()
        {
            SyncStrategyJsonModel model;
            // The text is parsed afresh on each apply, so edits made after a failed attempt are
            // picked up by the next one.
            if (!SyncStrategyFillManager.TryParseSyncJson(JsonText, out model))
            {
                _dialogManager?.ShowMessage("同步策略的内容无法识别");
                return;
            }
            // Publishing is the only effect; nothing is stored from here directly.
            EventAggregator.Instance.GetEvent<SyncStrategyEvent>().Publish(model);
        }
    }
}
