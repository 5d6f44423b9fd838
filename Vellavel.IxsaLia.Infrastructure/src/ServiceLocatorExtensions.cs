using CommonServiceLocator;

namespace Vellavel.IxsaLia
{
    /// <summary>
    /// Look-ups that give null (default) instead of throwing when the locator can't resolve the type. In
    /// this namespace so that every page and control sees them without a using.
    /// </summary>
    public static class ServiceLocatorExtensions
    {
        public static T TryResolve<T>(this IServiceLocator locator)
        {
            return locator.TryGetInstance<T>();
        }

        public static T TryGetInstance<T>(this IServiceLocator locator)
        {
            try
            {
                return locator.GetInstance<T>();
            }
            catch (ActivationException)
            {
                return default(T);
            }
        }
    }
}
