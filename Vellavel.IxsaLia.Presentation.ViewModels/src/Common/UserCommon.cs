/*
 * Client-wide constants plus a lock-guarded list of exit actions: SetBeginExitAction appends to
 * the list, and RunBeginExitActions empties it and runs what it held.
 */
using System;
using System.Collections.Generic;

namespace Vellavel.IxsaLia.Presentation.ViewModels.Common
{
    /// <summary>
    /// 客户端公共设置与操作
    /// </summary>
    public static partial class UserCommon
    {
        /// <summary>
        /// 最长均线的周期：K线左侧少于这么多根时需要向前请求数据
        /// </summary>
        public const int MaMaxValue = 250;

        private static readonly List<Action> _beginExitActions = new List<Action>();

        /// <summary>
        /// 登记客户端开始退出时要执行的操作（按登记顺序执行）
        /// </summary>
        public static void SetBeginExitAction(Action action)
        {
            lock (_beginExitActions)
            {
                _beginExitActions.Add(action);
            }
        }

        /// <summary>
        /// 客户端开始退出时调用：按登记顺序执行各操作，只执行一次
        /// </summary>
        public static void RunBeginExitActions()
        {
            Action[] actions;
            lock (_beginExitActions)
            {
                // Actions run outside the lock on a copy; an action registered meanwhile lands in
                // the cleared list and runs only on a later call.
                actions = _beginExitActions.ToArray();
                _beginExitActions.Clear();
            }
            foreach (var action in actions)
            {
                // An action that throws skips the rest, which are already removed from the list.
                action();
            }
        }
    }
}
