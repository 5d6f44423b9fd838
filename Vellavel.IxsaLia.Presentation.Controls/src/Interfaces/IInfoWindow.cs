/*
 * Declares one Reset operation for info windows to implement.
 */
namespace Vellavel.IxsaLia.Presentation.Controls.Interfaces;
public interface IInfoWindow
{
  void Reset();
}
