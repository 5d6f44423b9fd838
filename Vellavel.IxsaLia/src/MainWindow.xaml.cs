/*
 * Fills the main window's tab control by reflection over the assembly holding TitleBarView. Each
 * non-abstract IPage type that carries PageLocatorAttribute becomes one tab, titled by the
 * attribute's Title and holding a new instance of that type.
 */
using System;
using System.Linq;
using System.Reflection;
using System.Windows;
using System.Windows.Controls;
using Vellavel.IxsaLia.Infrastructure.Plugins;
using Vellavel.IxsaLia.Views;

namespace Vellavel.IxsaLia
{
    /// <summary>
    /// 主窗口：标题栏，以及页面程序集中每个带 PageLocator 的 IPage 页面一个标签页
    /// </summary>
    public partial class MainWindow : Window
    {
        public MainWindow()
        {
            InitializeComponent();
            var pages = typeof(TitleBarView).Assembly.GetTypes()
                .Where(type => typeof(IPage).IsAssignableFrom(type) && !type.IsAbstract)
                .Select(type => new { Type = type, Locator = type.GetCustomAttribute<PageLocatorAttribute>() })
                .Where(page => page.Locator != null);
            foreach (var page in pages)
            {
                // Activator.CreateInstance needs a public parameterless constructor, so a page
                // without one throws here and the main window is not built.
                PageTabs.Items.Add(new TabItem
                {
                    Header = page.Locator.Title,
                    Content = Activator.CreateInstance(page.Type)
                });
            }
        }
    }
}
