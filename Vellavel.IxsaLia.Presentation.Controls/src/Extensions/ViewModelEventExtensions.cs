/*
 * Lets a view react to events its view model raises, following the element's DataContext as it
 * changes.
 */
using System;
using System.Windows;
using Vellavel.IxsaLia.Presentation.ViewModels.Common;

namespace Vellavel.IxsaLia.Presentation.Controls.Extensions
{
    public static class ViewModelEventExtensions
    {
        /// <summary>
        /// 订阅元素 DataContext（现在的以及之后换上的）发出的 TArgs 类型的事件；
        /// DataContext 不是 IViewModelEventSource 时不订阅。handler 在事件触发的线程上执行
        /// </summary>
        public static void SubscribeViewModelEvent<TArgs>(this FrameworkElement element, Action<TArgs> handler)
        {
            IViewModelEventSource source = null;
            Action<object> onRaised = args =>
            {
                // Events whose arguments are not TArgs are ignored.
                if (args is TArgs typedArgs)
                {
                    handler(typedArgs);
                }
            };

            // Detaches from the previous source before attaching to the new one, so a replaced
            // view model no longer reaches the handler and one call never subscribes the same
            // source twice.
            void Hook(object dataContext)
            {
                if (source != null)
                {
                    source.ViewModelEventRaised -= onRaised;
                }
                source = dataContext as IViewModelEventSource;
                if (source != null)
                {
                    source.ViewModelEventRaised += onRaised;
                }
            }

            element.DataContextChanged += (s, e) => Hook(e.NewValue);
            Hook(element.DataContext);
        }
    }
}
