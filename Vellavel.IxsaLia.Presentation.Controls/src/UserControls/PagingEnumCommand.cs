using System.Windows;
using System.Windows.Controls;

namespace Vellavel.IxsaLia.Presentation.Controls.UserControls;

public enum PagingEnumCommand {
  // 首页
  First = 1,
  // 上一页
  Prev,
  // 下一页
  Next,
  // 尾页
  Last,
  // 跳转
  Go
}
