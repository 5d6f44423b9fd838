/*
 * A DataGridTextColumn that, when constructed, takes its element style and header style from
 * application resources found under fixed keys and sets a fixed header text. Its header style key
 * is the same one the code column uses. A missing or non-Style resource leaves the matching style
 * null.
 */
using System.Windows;
using System.Windows.Controls;

namespace Vellavel.IxsaLia.Presentation.Controls.Primitives
{
    /// <summary>
    /// 名称列（居左）
    /// </summary>
    public class DataGridNameTextColumn : DataGridTextColumn
    {
        private const string DefaultHeader = "名称";
        private const string DefaultElementStyleKey = "DataGridContractNameTextElementStyle";
        private const string DefaultHeaderStylePropertyKey = "LeftColumnHeaderStyle";

        public DataGridNameTextColumn()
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
