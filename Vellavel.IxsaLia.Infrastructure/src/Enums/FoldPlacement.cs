namespace Vellavel.IxsaLia.Infrastructure.Enums
{
    /// <summary>
    /// Side a FoldControl sits on, which sets the direction of its arrow.
    /// </summary>
    public enum FoldPlacement
    {
        Left,
        Right
    }
}
