/*
 * Chooses between the simple and the dialog template for a StrategyOptionItemVM. An item of any
 * other type, or null, gets null. The first check is for a popup-enabled item with a positive
 * PopupType and popup content, which gets the dialog. Otherwise the number of OptionExItems and
 * PopupWhenSingleExOption decide.
 */
using Vellavel.IxsaLia.Presentation.ViewModels.QuantitativePlatformViewModels;
using System.Windows;
using System.Windows.Controls;

namespace Vellavel.IxsaLia.Presentation.Controls.DataTemplateSelector;

  // 选择简单（StrategyOptionDataTemplate）还是复杂（StrategyOptionDialogDataTemplate）的option显示形式
  // 复杂的option形式 比如Tags 需要弹窗式显示
  public class StrategyOptionItemTemplateSelector : System.Windows.Controls.DataTemplateSelector {
  // 简单的option显示控件 -> StrategyPendingOptionControl
  // 对于单一Option的旧版做法
  public System.Windows.DataTemplate StrategyOptionDataTemplate {
    get;
    set;
   }

  // 复杂的option弹窗显示控件
  public System.Windows.DataTemplate StrategyOptionDialogDataTemplate {
    get;
    set;
   }

  // 下拉菜单单一项是否要弹窗
  public bool PopupWhenSingleExOption {
    get;
    set;
   }

  public override System.Windows.DataTemplate SelectTemplate(
    object item, System.Windows.DependencyObject container) {
    StrategyOptionItemVM optionItemVM = item as StrategyOptionItemVM;
    if (optionItemVM == null)
    {
      return null;
    }

    int popupType = optionItemVM.PopupType;
    // All three conditions must hold. For example, IsPopup true, PopupType 3 and no ex items still
    // returns the dialog, because HasPopupContent accepts PopupType 3.
    if (optionItemVM.IsPopup && popupType > 0
        && HasPopupContent(optionItemVM))
    {
      // 标签选中可弹窗 且有标签可修改 现在弹窗
      return StrategyOptionDialogDataTemplate;
    }

    // A null OptionExItems array counts as zero, which falls through to the simple template. Two
    // ex items always give the dialog, and one ex item gives it only when PopupWhenSingleExOption
    // is true.
    int exLength = (optionItemVM.OptionExItems?.Length ?? 0);
    if (exLength > 1
        || (PopupWhenSingleExOption && exLength == 1))
    {
      // 默认元素存在超过一个 其中选择项 弹窗给使用者
      // 或者打开PopupWhenSingleExOption 单一ExOption也弹窗
      return StrategyOptionDialogDataTemplate;
    } else
    {
      return StrategyOptionDataTemplate;
    }
  }

  // "标签"（PopupType=3）下拉菜单自定义项 无关于其他项
  // 弹窗标签选中仅有的一项默认项 也显示为单项
  private static bool HasPopupContent(StrategyOptionItemVM itemVM)
  {
    // Having any ex item is enough. With none, only PopupType 3 still counts as having content.
    if ((itemVM.OptionExItems?.Length ?? 0) > 0)
    {
      return true;
    }
    return itemVM.PopupType == 3;
  }
}
