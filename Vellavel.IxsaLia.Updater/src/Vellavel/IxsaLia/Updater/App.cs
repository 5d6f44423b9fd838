using System;
using System.Windows;
using Bootstrap;
using Vellavel.IxsaLia.Updater.Services;

namespace Vellavel.IxsaLia.Updater
{
    public partial class App : Application
    {
        static App()
        {
            // Hooked first, so an assembly not found beside the exe is looked up in the resolver's resource map.
            AssemblyResolver.RegisterResolver(true);
        }

        protected override async void OnStartup(StartupEventArgs e)
        {
            base.OnStartup(e);

            // The window receives this same instance, so downloads and client launch share it.
            var updateService = new UpdateService();

            try
            {
                var updateInfo = await updateService.CheckForUpdateAsync();

                // No Shutdown on this path: the open window keeps the app alive and launches the
                // client itself.
                if (updateInfo.HasUpdate)
                {
                    // Show the update dialog
                    var window = new UpdateWindow(updateService, updateInfo);
                    window.Show();
                }
                else
                {
                    // No update — hand off to client
                    updateService.LaunchClient();
                    Shutdown();
                }
            }
            catch (Exception)
            {
                // Any unexpected failure — never block user
                updateService.LaunchClient();
                Shutdown();
            }
        }
    }
}
