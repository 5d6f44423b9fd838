/*
 * Carries the tab title a page class is opened under; at most one per class, and subclasses don't
 * inherit it.
 */
using System;

namespace Vellavel.IxsaLia.Infrastructure.Plugins
{
    /// <summary>
    /// 标记一个页面（<see cref="IPage"/>）；客户端主窗口以 Title 为标题为它开一个 Tab。
    /// </summary>
    [AttributeUsage(AttributeTargets.Class, Inherited = false)]
    public sealed class PageLocatorAttribute : Attribute
    {
        public PageLocatorAttribute(string pageTitle)
        {
            Title = pageTitle;
        }

        public string Title { get; }
    }
}
