/*
 * A DataGridTextColumn that, when constructed, takes its element style and header style from
 * application resources found under fixed keys and sets a fixed header text. A key with no
 * resource, or a resource that is not a Style, leaves that style null, because the lookup result
 * is cast with as.
 */
using System.Windows;
using System.Windows.Controls;

namespace Vellavel.IxsaLia.Presentation.Controls.Primitives
{
    /// <summary>
    /// 代码列（居左）
    /// </summary>
    public class DataGridCodeTextColumn : DataGridTextColumn
    {
        private const string DefaultHeader = "代码";
        private const string DefaultElementStyleKey = "DataGridSymbolTextElementStyle";
        private const string DefaultHeaderStylePropertyKey = "LeftColumnHeaderStyle";

        public DataGridCodeTextColumn()
        {
            ElementStyle = GetDefaultElementStyle() as Style;
            HeaderStyle = GetDefaultHeaderStyle() as Style;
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
