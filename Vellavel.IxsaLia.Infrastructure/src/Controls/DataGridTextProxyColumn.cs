/*
 * Defines a read-only DataGrid column: each cell is a TextBlock bound to DataBinding, and edit
 * mode shows that same display element.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;

namespace Vellavel.IxsaLia.Infrastructure.Controls
{
    /// <summary>
    /// 只读文本列：单元格以 TextBlock 显示 DataBinding 的值。
    /// </summary>
    public class DataGridTextProxyColumn : DataGridColumn
    {
        public Binding DataBinding { get; set; }

        protected override FrameworkElement GenerateElement(DataGridCell cell, object dataItem)
        {
            var textBlock = new TextBlock();
            // Without a DataBinding the cell is an empty TextBlock; the same Binding object is
            // applied to every generated cell.
            if (DataBinding != null)
            {
                textBlock.SetBinding(TextBlock.TextProperty, DataBinding);
            }
            return textBlock;
        }

        protected override FrameworkElement GenerateEditingElement(DataGridCell cell, object dataItem)
        {
            return GenerateElement(cell, dataItem);
        }
    }
}
