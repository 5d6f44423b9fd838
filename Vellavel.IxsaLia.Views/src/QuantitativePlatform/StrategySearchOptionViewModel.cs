/*
 * Runs a keyword search over one option's values and keeps the user's picks apart from the option
 * until CommitToSource copies them back. The constructor copies the option's SelectedValues into
 * Chosen and starts a search with the empty keyword. Each later keyword change starts another
 * search without awaiting it, and a result is applied only if the keyword has not moved on. Choose
 * ignores nulls and duplicates, and it clears Chosen before adding when the option is not
 * multiple.
 */
using System;
using System.Collections.ObjectModel;
using System.Linq;
using System.Threading.Tasks;
using System.Windows.Input;
using Prism.Commands;
using Vellavel.IxsaLia.Presentation.ViewModels.QuantitativePlatformViewModels;
using Vellavel.IxsaLia.Presentation.ViewModels.QuantitativePlatformViewModels.Services;

namespace Vellavel.IxsaLia.Views.QuantitativePlatform
{
    /// <summary>
    /// 因子搜索窗口（PopupType 3）：按关键字搜索选项的取值，选中的值在 CommitToSource 时写回选项
    /// </summary>
    public class StrategySearchOptionViewModel : ObservableViewModel
    {
        private readonly StrategyOptionItemVM _option;
        private readonly IStrategyDataService _dataService;
        private string _keyword = string.Empty;
        private string _message;

        /// <param name="dataService">may be null: nothing is found</param>
        public StrategySearchOptionViewModel(StrategyOptionItemVM option, IStrategyDataService dataService)
        {
            _option = option;
            _dataService = dataService;
            // Chosen is a separate collection, so picks and removals leave option.SelectedValues
            // as it is until CommitToSource.
            Chosen = new ObservableCollection<string>(option.SelectedValues);
            ChooseCommand = new DelegateCommand<string>(Choose);
            RemoveCommand = new DelegateCommand<string>(value => Chosen.Remove(value));
            // 空关键字列出全部取值
            _ = SearchAsync(_keyword);
        }

        public string Name
        {
            get { return _option.Name; }
        }

        /// <summary>
        /// 搜索关键字；改变时重新搜索
        /// </summary>
        public string Keyword
        {
            get { return _keyword; }
            set
            {
                // A null keyword is stored as empty, so SearchAsync and its staleness check always
                // compare non-null strings.
                if (SetProperty(ref _keyword, value ?? string.Empty))
                {
                    // The task is discarded because SearchAsync catches its own exceptions and
                    // reports them through Message.
                    _ = SearchAsync(_keyword);
                }
            }
        }

        /// <summary>
        /// 含关键字的取值
        /// </summary>
        public ObservableCollection<string> Results { get; } = new ObservableCollection<string>();

        /// <summary>
        /// 选中的值
        /// </summary>
        public ObservableCollection<string> Chosen { get; }

        /// <summary>
        /// 搜索失败的说明；成功时为 null
        /// </summary>
        public string Message
        {
            get { return _message; }
            private set { SetProperty(ref _message, value); }
        }

        /// <summary>
        /// 参数为取值：选中它（单选时替换已选的）
        /// </summary>
        public ICommand ChooseCommand { get; }

        /// <summary>
        /// 参数为取值：取消选中
        /// </summary>
        public ICommand RemoveCommand { get; }

        /// <summary>
        /// 把选中的值写回选项，返回该选项
        /// </summary>
        public StrategyOptionItemVM CommitToSource()
        {
            // This replaces the option's selection with a new list. For example, picks [A, B] give
            // SelectedValues = [A, B] even if it held [C] before.
            _option.SelectedValues = Chosen.ToList();
            return _option;
        }

        private void Choose(string value)
        {
            if (value == null || Chosen.Contains(value))
            {
                return;
            }
            // For example, with Chosen = [A], choosing B leaves [B] in single mode and [A, B] in
            // multiple mode.
            if (!_option.IsMultiple)
            {
                Chosen.Clear();
            }
            Chosen.Add(value);
        }

        private async Task SearchAsync(string keyword)
        {
            // Without a data service, Results stays empty and Message stays null.
            if (_dataService == null)
            {
                return;
            }
            try
            {
                var values = await _dataService.SearchOptionValuesAsync(_option.Code, keyword);
                // An answer to a keyword already changed is dropped.
                if (keyword == _keyword)
                {
                    Replace(Results, values);
                    // Message is cleared only when a current answer arrives, so an earlier failure
                    // stays shown until then.
                    Message = null;
                }
            }
            catch (Exception ex)
            {
                // On failure Results keeps the values of the last applied search.
                Message = "搜索失败：" + ex.Message;
            }
        }
    }
}
