/*
 * Adapts a Microsoft.Extensions.DependencyInjection IServiceProvider to CommonServiceLocator, so
 * ServiceLocator.Current resolves from the container.
 */
using System;
using System.Collections.Generic;
using CommonServiceLocator;
using Microsoft.Extensions.DependencyInjection;

namespace Vellavel.IxsaLia.Services
{
    /// <summary>
    /// 把容器接到 ServiceLocator.Current 上；取不到的类型由基类包装成 ActivationException
    /// </summary>
    public class ContainerServiceLocator : ServiceLocatorImplBase
    {
        private readonly IServiceProvider _provider;

        public ContainerServiceLocator(IServiceProvider provider)
        {
            _provider = provider;
        }

        /// <summary>
        /// The key is ignored because the container resolves by type only, and GetRequiredService
        /// throws for an unregistered type.
        /// </summary>
        protected override object DoGetInstance(Type serviceType, string key)
        {
            return _provider.GetRequiredService(serviceType);
        }

        protected override IEnumerable<object> DoGetAllInstances(Type serviceType)
        {
            return _provider.GetServices(serviceType);
        }
    }
}
