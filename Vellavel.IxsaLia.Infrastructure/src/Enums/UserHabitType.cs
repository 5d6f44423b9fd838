namespace Vellavel.IxsaLia.Infrastructure.Enums
{
    /// <summary>
    /// 用户习惯项（由 UserHabitMap 保存）。
    /// </summary>
    public enum UserHabitType
    {
        /// <summary>
        /// 右侧面板宽度："0"、"220" 或 "440"。
        /// </summary>
        RightPanelWidth
    }
}
