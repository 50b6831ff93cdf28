/*
 * Disposable service container contract: registers a factory per type T, resolves instances, runs
 * initialization and signals when it completes.
 */
using System;

namespace Fenvaza.Velox.Services.ServiceContainer
{
    public interface IServiceLocator : IDisposable
    {
        void RegisterService<T>(Func<object> serviceCreator);
        bool IsServiceRegistered<T>();
        T GetService<T>();

        void InitializeServices();
        event EventHandler ServicesInitialized;

        bool IsServicesInitialized { get; }

        void WaitForServiceInitialized();
    }
}
