/*
 * Direction carried by a DataSortDescription; only two values exist.
 */
namespace Vellavel.IxsaLia.Presentation.ViewModels.Common
{
    /// <summary>
    /// 排序方向
    /// </summary>
    public enum SortDirection
    {
        Ascending,
        Descending
    }
}
