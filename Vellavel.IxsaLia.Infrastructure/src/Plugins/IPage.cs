namespace Vellavel.IxsaLia.Infrastructure.Plugins
{
    /// <summary>
    /// 主窗口中的一个页面（与 <see cref="PageLocatorAttribute"/> 一起使用）。
    /// </summary>
    public interface IPage
    {
    }
}
