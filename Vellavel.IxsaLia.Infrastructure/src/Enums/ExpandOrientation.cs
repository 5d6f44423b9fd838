namespace Vellavel.IxsaLia.Infrastructure.Enums
{
    /// <summary>
    /// Which overflow of its content makes an ExpandPanel show its header; None shows it always.
    /// </summary>
    public enum ExpandOrientation
    {
        Height,
        Width,
        HeightOrWidth,
        None
    }
}
