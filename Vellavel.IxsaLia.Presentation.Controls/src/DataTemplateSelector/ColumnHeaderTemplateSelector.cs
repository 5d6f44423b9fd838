/*
 * Picks a column header template from the bound item alone. A null item gets DefaultTemplate and
 * any other item gets AlternativeTemplate.
 */
using System.Windows;
using System.Windows.Controls;

namespace Vellavel.IxsaLia.Presentation.Controls.DataTemplateSelector;
 // 期权下拉选项头的DataTemplate
 // xaml里似乎不能直接用DataTemplate去选择游戏框中的Content显示
 // 而必须要通过实现这一Selector的派生类
 // 在C#里实现具体的选择逻辑
 public class ColumnHeaderTemplateSelector : System.Windows.Controls.DataTemplateSelector {
  // 视作Default option的header显示方式
  public System.Windows.DataTemplate DefaultTemplate {
    get;
    set;
   }
  // 非Default option的header显示方式
  public System.Windows.DataTemplate AlternativeTemplate {
    get;
    set;
   }

  // 绑定对象是否是头视作下拉框内第一个Default结点
  public override DataTemplate SelectTemplate(object item, DependencyObject container) {

   // Only null counts as the default entry, so any non-null object gets AlternativeTemplate,
   // whatever its type or value.
   if (item == null)
   {
    return DefaultTemplate;
   } else {
    return AlternativeTemplate;
   }
  }
 }
