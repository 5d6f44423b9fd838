/*
 * Immutable sort request: a column's property name plus a direction, both fixed at construction.
 */
namespace Vellavel.IxsaLia.Presentation.ViewModels.Common
{
    /// <summary>
    /// 表格排序请求：按哪一列、哪个方向排序（交给排序命令执行）
    /// </summary>
    public class DataSortDescription
    {
        /// <summary>
        /// Values are stored unchecked, so a null or empty name is kept as it is.
        /// </summary>
        public DataSortDescription(string propertyName, SortDirection direction)
        {
            PropertyName = propertyName;
            Direction = direction;
        }

        /// <summary>
        /// 排序的属性（列的 SortMemberPath）
        /// </summary>
        public string PropertyName { get; }

        public SortDirection Direction { get; }
    }
}
