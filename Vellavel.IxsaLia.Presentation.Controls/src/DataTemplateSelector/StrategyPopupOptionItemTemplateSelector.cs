/*
 * Three selectors pick templates for PendingOptionExItemVM nodes in the popup option tree.
 * StrategyPopupOptionTemplateSelector gives items with children the SectionTemplate and passes
 * leaf items to LeafTemplateSelector. Either leaf selector below can fill that role: one separates
 * custom items from plain ones, and the other separates single-choice leaves from multiple-choice
 * ones. Each selector returns null for items of any other type.
 */
using Vellavel.IxsaLia.Presentation.ViewModels.QuantitativePlatformViewModels;
using System.Windows;
using System.Windows.Controls;

namespace Vellavel.IxsaLia.Presentation.Controls.DataTemplateSelector;
 ///<summary>
 /// A template selector that selects a template based on whether the object
 /// is a section header or leaf item.
 ///</summary>
 public class StrategyPopupOptionTemplateSelector : System.Windows.Controls.DataTemplateSelector {
  /// <summary>
  /// Must be set before any leaf item is shown. It receives the same item and container unchanged.
  /// </summary>
  public System.Windows.Controls.DataTemplateSelector LeafTemplateSelector {
    get;
    set;
   }  // 非叶子节点 如git parent 这种没有value的
  public System.Windows.DataTemplate SectionTemplate {
    get;
    set;
   }  // SelectTemplate会被调用iteams数次 由上下文确定哪个template
  public override System.Windows.DataTemplate SelectTemplate(
   object item, System.Windows.DependencyObject container) {
   PendingOptionExItemVM pendingItem = item as PendingOptionExItemVM;

   if (pendingItem != null) {
    if (!pendingItem.HasChildren) {  // 无children显示为Radiobutton或CheckBox
     return LeafTemplateSelector.SelectTemplate(item, container);
    } else {  // 有children显示为ToggleButton
     return SectionTemplate;
    }
   }
   return null;
   }
  }


public class StrategyPopupOptionLeafTemplateSelector2 : System.Windows.Controls.DataTemplateSelector {
  // 非multiple leaf节点
  public System.Windows.DataTemplate LeafTemplate { get; set; }
  public System.Windows.DataTemplate CustomTemplate { get; set; }

  public override System.Windows.DataTemplate SelectTemplate(object item, System.Windows.DependencyObject container) {

    // This check runs before the PendingOptionExItemVM branch, so a CustomPendingOptionExItemVM
    // reaches CustomTemplate even if it also matches the broader type.
    if (item is CustomPendingOptionExItemVM) {
     return CustomTemplate;
    } else if (item is PendingOptionExItemVM) {
     return LeafTemplate;
    }

    return null;
   }
  }


public class StrategyPopupOptionLeafTemplateSelector : System.Windows.Controls.DataTemplateSelector {
  // 非multiple leaf节点
  public System.Windows.DataTemplate LeafTemplate { get; set; }

  // multiple leaf节点
  public System.Windows.DataTemplate LeafMultipleTemplate { get; set; }

  // SelectTemplate会被调用iteams数次 由上下文确定哪个template
  public override System.Windows.DataTemplate SelectTemplate(
   object item, System.Windows.DependencyObject container) {
   PendingOptionExItemVM leafItem = item as PendingOptionExItemVM;

   if (leafItem != null) {
    // IsMultiple false gives LeafTemplate, and IsMultiple true gives LeafMultipleTemplate.
    if (!leafItem.IsMultiple)
    {
     return LeafTemplate;
    } else {
     return LeafMultipleTemplate;
    }
   }
   return null;
   }
  }
