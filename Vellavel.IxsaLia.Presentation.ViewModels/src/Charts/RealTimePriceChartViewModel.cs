namespace Vellavel.IxsaLia.Presentation.ViewModels.Charts
{
    /// <summary>
    /// 分时图的ViewModel；缩放修改器按这个类型名挂上分时图的按键
    /// </summary>
    public class RealTimePriceChartViewModel
    {
    }
}
