/*
 * Checks that ContainerServiceLocator, wrapping a Microsoft.Extensions.DependencyInjection
 * provider, returns a registered service through both ServiceLocatorEx.Resolve and TryResolve. For
 * an unregistered type, TryResolve gives null and Resolve throws ActivationException.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using CommonServiceLocator;
using Microsoft.Extensions.DependencyInjection;
using Vellavel.IxsaLia.Infrastructure.Extensions;
using Vellavel.IxsaLia.Services;
using Xunit;

namespace Vellavel.IxsaLia.Tests.Client
{
    public class ContainerServiceLocatorTests
    {
        [Fact]
        public void ResolvesWhatIsRegisteredAndTryGivesNullForTheRest()
        {
            var services = new ServiceCollection();
            services.AddSingleton<IFormatProvider>(CultureInfo.InvariantCulture);
            IServiceLocator locator = new ContainerServiceLocator(services.BuildServiceProvider());

            Assert.Same(CultureInfo.InvariantCulture, ServiceLocatorEx.Resolve<IFormatProvider>(locator));
            Assert.Same(CultureInfo.InvariantCulture, locator.TryResolve<IFormatProvider>());
            Assert.Null(locator.TryResolve<IComparer<string>>());
            // Only IFormatProvider is registered, so IComparer<string> is absent and the strict
            // path must throw rather than return null.
            Assert.Throws<ActivationException>(() => ServiceLocatorEx.Resolve<IComparer<string>>(locator));
        }
    }
}
