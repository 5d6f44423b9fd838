// ForUserSelectStockDataGridControl imports this namespace; nothing in it is used, so it holds no types.
namespace Vellavel.IxsaLia.Presentation.Controls.Controls
{
}
