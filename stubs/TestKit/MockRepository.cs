// Stand-in for the one Rhino.Mocks call the tests make (Rhino.Mocks is not served): a stub of an interface whose
// members do nothing and return default values, made with Castle DynamicProxy.
using System;
using Castle.DynamicProxy;

namespace Rhino.Mocks
{
    public static class MockRepository
    {
        private static readonly ProxyGenerator generator = new ProxyGenerator();

        public static T GenerateStub<T>() where T : class
        {
            return generator.CreateInterfaceProxyWithoutTarget<T>(new DefaultValues());
        }

        private class DefaultValues : IInterceptor
        {
            public void Intercept(IInvocation invocation)
            {
                Type type = invocation.Method.ReturnType;
                // Property setters are ignored here and getters return defaults, unlike a
                // Rhino.Mocks stub, which returns the value last set.
                invocation.ReturnValue = type.IsValueType && type != typeof(void) ? Activator.CreateInstance(type) : null;
            }
        }
    }
}
