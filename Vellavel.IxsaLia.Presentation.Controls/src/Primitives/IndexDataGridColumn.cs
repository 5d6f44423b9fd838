/*
 * A DataGridTextColumn that, when constructed, applies an element style and a header style found
 * in application resources under fixed keys and sets a fixed header text. Unlike the code and name
 * columns, it assigns a style only when the lookup returns a Style, so a missing resource keeps
 * the column's existing value.
 */
using System.Windows;
using System.Windows.Controls;

namespace Vellavel.IxsaLia.Presentation.Controls.Primitives
{
    public class IndexDataGridColumn : DataGridTextColumn
    {
        private const string DefaultHeader = "序号";
        private const string DefaultElementStyleKey = "DataGridIndexTextElementStyle";
        private const string DefaultHeaderStylePropertyKey = "CenterColumnHeaderStyle";

        public IndexDataGridColumn()
        {
            if (GetDefaultElementStyle() is Style elementStyle)
                ElementStyle = elementStyle;
            if (GetDefaultHeaderStyle() is Style headerStyle)
                HeaderStyle = headerStyle;
            Header = DefaultHeader;
        }

        private static object GetDefaultHeaderStyle()
        {
            return Application.Current.TryFindResource(DefaultHeaderStylePropertyKey);
        }

        private static object GetDefaultElementStyle()
        {
            return Application.Current.TryFindResource(DefaultElementStyleKey);
        }
    }
}
