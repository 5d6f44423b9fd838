/*
 * One node of an option tree under edit. Its name, value, multiplicity and children are fixed at
 * construction, while IsSelected raises change notifications that owners such as
 * PendingOptionItemVM use to enforce single choice.
 */
namespace Vellavel.IxsaLia.Presentation.ViewModels.QuantitativePlatformViewModels
{
    /// <summary>
    /// 编辑中的一个可选值；有 Children 时是分组（显示为 ToggleButton），否则单选或多选（IsMultiple）。
    /// </summary>
    public class PendingOptionExItemVM : ObservableViewModel
    {
        private bool _isSelected;

        public PendingOptionExItemVM(string name, string value, bool isMultiple, bool isSelected, PendingOptionExItemVM[] children)
        {
            Name = name;
            Value = value;
            IsMultiple = isMultiple;
            // The field is set directly, so the initial selection raises no notification.
            _isSelected = isSelected;
            Children = children;
        }

        public string Name { get; }

        public string Value { get; }

        public bool IsMultiple { get; }

        public bool IsSelected
        {
            get { return _isSelected; }
            set { SetProperty(ref _isSelected, value); }
        }

        public PendingOptionExItemVM[] Children { get; }

        public bool HasChildren
        {
            // Children must not be null; leaves pass an empty array.
            get { return Children.Length > 0; }
        }
    }
}
