/*
 * Shows the JSON editing view with its view model from the service locator and rewrites text
 * pasted into the sync JSON input. When the pasted string carries the sync prefix and the rest
 * parses as sync strategy JSON, only the stripped text is pasted. Otherwise the paste goes through
 * unchanged.
 */
using CommonServiceLocator;
using Vellavel.IxsaLia.Infrastructure.Models.WebResponseModels.QuantitativePlatform;
using Vellavel.IxsaLia.Infrastructure.Plugins;
using Vellavel.IxsaLia.Presentation.ViewModels.QuantitativePlatformViewModels;
using System.Windows;
using System.Windows.Controls;

namespace Vellavel.IxsaLia.Views.QuantitativePlatform
{
    public partial class UserEditQuantJsonView : UserControl
    {
        public UserEditQuantJsonView()
        {
            InitializeComponent();
            DataContext = ServiceLocator.Current.TryResolve<UserEditQuantJsonViewModel>();

            DataObject.AddPastingHandler(SyncJsonInput, OnPasting);
        }

        private void OnPasting(object sender, DataObjectPastingEventArgs e)
        {
            if (!e.DataObject.GetDataPresent(typeof(string)))
                return;

            var text = (string)e.DataObject.GetData(typeof(string));
            if (!SyncStrategyFillManager.TryStripSyncPrefix(text, out var stripped))
                return;

            if (!SyncStrategyFillManager.TryParseSyncJson(stripped, out SyncStrategyJsonModel _))
                return;

            // Swapping in a new DataObject changes what is inserted, so the box receives the JSON
            // without its prefix.
            e.DataObject = new DataObject(DataFormats.UnicodeText, stripped);
        }
    }
}
