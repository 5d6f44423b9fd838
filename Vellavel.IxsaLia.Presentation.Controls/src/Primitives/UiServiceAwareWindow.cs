/*
 * A window that keeps a handler on its own Closed event unless the protected Recover flag is set.
 * The constructor subscribes with Recover false. Turning Recover on unsubscribes and turning it
 * off subscribes again, while the handler removes itself when it runs. Each of these points also
 * requests IUiService from ServiceManager.Instance.
 */
using Vellavel.IxsaLia.Core;
using Vellavel.IxsaLia.Infrastructure.Interfaces.Services;
using System;
using System.Windows;

namespace Vellavel.IxsaLia.Presentation.Controls.Primitives
{
    public class UiServiceAwareWindow : Window
    {
        public UiServiceAwareWindow()
            : base()
        {
            Closed += OnClosed;
            _recover = false;
            ServiceManager.Instance.GetService<IUiService>();
        }

        private bool _recover;

        protected bool Recover
        {
            get { return _recover; }
            set
            {
                // Only a real change touches the subscription, which keeps OnClosed from being
                // added twice.
                if (_recover != value) {
                    _recover = value;
                    if (_recover) {
                        ServiceManager.Instance.GetService<IUiService>();
                        Closed -= OnClosed;
                    }
                    else {
                        ServiceManager.Instance.GetService<IUiService>();
                        Closed += OnClosed;
                    }
                }
            }
        }

        private void OnClosed(object? sender, EventArgs eventArgs)
        {
            Closed -= OnClosed;
            ServiceManager.Instance.GetService<IUiService>();
        }
    }
}
