/*
 * Static entry point for services. Each call is forwarded to whatever IServiceLocator the
 * replaceable provider delegate returns, and by default that is a private ServiceLocator.
 * SetLocationProvider swaps the provider; Dispose tears down the default container and starts a
 * fresh one.
 */
using System;

using Fenvaza.Velox.Services.ServiceContainer;

namespace Fenvaza.Velox.Services
{
    public static class FenvazaServices
    {
        private static IServiceLocator serviceContainer = new ServiceLocator();

        /// <summary>
        /// The lambda reads the field on every call, so after Dispose replaces the container,
        /// Current returns the new one.
        /// </summary>
        private static Func<IServiceLocator> locationProvider = () => serviceContainer;

        public static IServiceLocator Current
        {
            get { return locationProvider(); }
        }

        public static T GetService<T>()
            where T : class
        {
            return Current.GetService<T>();
        }

        public static void RegisterService<T>(Func<object> serviceCreator)
        {
            Current.RegisterService<T>(serviceCreator);
        }

        public static void SetLocationProvider(Func<IServiceLocator> locationProvider)
        {
            FenvazaServices.locationProvider = locationProvider;
        }

        /// <summary>
        /// Affects only the default container, never a locator supplied through
        /// SetLocationProvider; registrations in the old container are not carried over to the new
        /// one.
        /// </summary>
        public static void Dispose()
        {
            serviceContainer.Dispose();
            serviceContainer = new ServiceLocator();
        }
    }
}
