/*
 * Type-keyed container of lazily created singletons. RegisterService stores a factory for a type,
 * and the first registration wins. GetService runs that factory on the first request and caches
 * the result; InitializeServices creates every registered service eagerly and then raises
 * ServicesInitialized. The registrations and the created services sit behind separate locks, and
 * each factory delegate also serves as a lock for its own type, so a factory runs at most once.
 * The mutex is held during eager initialization so that WaitForServiceInitialized can block on it.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;

namespace Fenvaza.Velox.Services.ServiceContainer
{
    public class ServiceLocator : IServiceLocator, IDisposable
    {
        /// <summary>
        /// Held for the whole of InitializeServices; a Mutex must be released by the same thread
        /// that acquired it.
        /// </summary>
        private readonly Mutex serviceInitializationMutex = new Mutex();
        private readonly Dictionary<Type, Func<object>> registeredServices = new Dictionary<Type, Func<object>>();
        private readonly Dictionary<Type, object> services = new Dictionary<Type, object>();

        public bool IsServicesInitialized { get; private set; }

        public void RegisterService<T>(Func<object> serviceCreator)
        {
            lock (this.registeredServices)
            {
                // Later registrations for the same type are ignored silently, even when the
                // earlier service has not been created yet.
                if (!this.registeredServices.ContainsKey(typeof(T)))
                {
                    this.registeredServices.Add(typeof(T), serviceCreator);
                }
            }
        }

        public bool IsServiceRegistered<T>()
        {
            Type key = typeof(T);

            bool isServiceRegistered;
            lock (this.registeredServices)
            {
                isServiceRegistered = this.registeredServices.ContainsKey(key);
            }

            return isServiceRegistered;
        }

        public T GetService<T>()
        {
            Type key = typeof(T);

            bool serviceRegistered;
            lock (this.registeredServices)
            {
                serviceRegistered = this.registeredServices.ContainsKey(key);
            }

            if (!serviceRegistered)
            {
                throw new KeyNotFoundException(string.Format("No service registered for type {0}", key));
            }

            // The per-type lock makes a second thread asking for the same type wait, then find the
            // cached instance, so the factory is not run twice.
            lock (this.registeredServices[key])
            {
                bool serviceCreated;
                lock (this.services)
                {
                    serviceCreated = this.services.ContainsKey(key);
                }

                if (!serviceCreated)
                {
                    // The factory runs without holding the services lock, so it can request other
                    // services without blocking on that lock.
                    object svc = this.registeredServices[key]();

                    lock (this.services)
                    {
                        this.services[key] = svc;
                    }
                }
            }

            T service;
            lock (this.services)
            {
                // The factory returns object, so a factory that produces the wrong type fails here
                // with InvalidCastException.
                service = (T)this.services[key];
            }

            return service;
        }

        public void InitializeServices()
        {
            this.serviceInitializationMutex.WaitOne();
            try
            {
                // The registration lock is held while every factory runs, so other threads
                // registering or checking registrations wait until all services exist.
                lock (this.registeredServices)
                {
                    foreach (KeyValuePair<Type, Func<object>> service in this.registeredServices)
                    {
                        lock (service.Value)
                        {
                            bool serviceCreated;
                            lock (this.services)
                            {
                                serviceCreated = this.services.ContainsKey(service.Key);
                            }

                            if (!serviceCreated)
                            {
                                object svcInit = service.Value();

                                lock (this.services)
                                {
                                    this.services[service.Key] = svcInit;
                                }
                            }
                        }
                    }
                }

                // Raised even when nothing is registered; the sender is null.
                this.OnServicesInitialized();
            }
            finally
            {
                this.serviceInitializationMutex.ReleaseMutex();
            }
        }

        public event EventHandler ServicesInitialized;

        private void OnServicesInitialized()
        {
            this.IsServicesInitialized = true;
            this.ServicesInitialized?.Invoke(null, EventArgs.Empty);
        }

        public void WaitForServiceInitialized()
        {
            // Polls until the flag is set: WaitOne blocks while InitializeServices holds the
            // mutex, then the loop sleeps 1 ms. If InitializeServices is never called, the loop
            // never ends.
            while (!this.IsServicesInitialized)
            {
                this.serviceInitializationMutex.WaitOne();
                this.serviceInitializationMutex.ReleaseMutex();
                Thread.Sleep(1);
            }
        }

        public void Dispose()
        {
            // Only services that were actually created are disposed; a registered factory that
            // never ran produces nothing to dispose.
            this.serviceInitializationMutex?.Dispose();

            // dispose the services
            foreach (IDisposable service in this.services.Values.OfType<IDisposable>())
            {
                service.Dispose();
            }
        }
    }
}
