// Stands in for Microsoft.Practices.ServiceLocation (ServiceLocator); hands on to the served CommonServiceLocator package.
using CommonServiceLocator;

namespace Microsoft.Practices.ServiceLocation
{
    /// <summary>
    /// The current service locator.
    /// </summary>
    public static class ServiceLocator
    {
        public static IServiceLocator Current => CommonServiceLocator.ServiceLocator.Current;

        public static void SetLocatorProvider(ServiceLocatorProvider newProvider)
        {
            CommonServiceLocator.ServiceLocator.SetLocatorProvider(newProvider);
        }
    }
}
