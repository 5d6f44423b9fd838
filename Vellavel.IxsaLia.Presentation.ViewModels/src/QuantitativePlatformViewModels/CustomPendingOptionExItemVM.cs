/*
 * A leaf option whose value the user types in. The base gets a null Value and no children and
 * starts unselected, so it always counts as a leaf. BeginCustomEdit shows the input and selects
 * the item together; IsEditing can only be turned on from this class.
 */
namespace Vellavel.IxsaLia.Presentation.ViewModels.QuantitativePlatformViewModels
{
    /// <summary>
    /// 自定义的一项：值由用户输入（CustomText）。
    /// </summary>
    public class CustomPendingOptionExItemVM : PendingOptionExItemVM
    {
        private string _customText;
        private bool _isEditing;

        public CustomPendingOptionExItemVM(string name, bool isMultiple)
            : base(name, null, isMultiple, false, new PendingOptionExItemVM[0])
        {
        }

        public string CustomText
        {
            get { return _customText; }
            set { SetProperty(ref _customText, value); }
        }

        /// <summary>
        /// 正在输入自定义值（显示输入框）。
        /// </summary>
        public bool IsEditing
        {
            get { return _isEditing; }
            private set { SetProperty(ref _isEditing, value); }
        }

        /// <summary>
        /// 转为输入自定义值，并选中这一项。
        /// </summary>
        public void BeginCustomEdit()
        {
            IsEditing = true;
            IsSelected = true;
        }
    }
}
