using CommonServiceLocator;

namespace Vellavel.IxsaLia.Infrastructure.Extensions
{
    public static class ServiceLocatorEx
    {
        /// <summary>
        /// Resolves T, or throws ActivationException when the locator can't give one.
        /// </summary>
        public static T Resolve<T>(IServiceLocator locator)
        {
            var instance = locator.GetInstance<T>();
            if (instance == null)
            {
                throw new ActivationException("Cannot resolve " + typeof(T).FullName);
            }
            return instance;
        }
    }
}
