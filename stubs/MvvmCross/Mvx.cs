// Stand-in for MvvmCross 5 (MvvmCross.Platform.Mvx, the IoC container): only what this project calls.
using System;
using System.Collections.Generic;
using System.Linq;

namespace MvvmCross.Platform
{
    /// <summary>
    /// Unlike MvvmCross, whose Resolve throws for a type never registered, this stub builds an
    /// unregistered concrete class through IocConstruct, and throws only for interfaces, abstract
    /// classes and value types.
    /// </summary>
    public static class Mvx
    {
        private static readonly object Sync = new object();
        private static readonly Dictionary<Type, Func<object>> Factories = new Dictionary<Type, Func<object>>();

        public static void RegisterSingleton<T>(Func<T> factory)
        {
            var instance = new Lazy<object>(() => factory());
            Register(typeof(T), () => instance.Value);
        }

        public static void RegisterSingleton<T>(T instance)
        {
            Register(typeof(T), () => instance);
        }

        public static void RegisterType<TInterface, TType>() where TType : TInterface
        {
            Register(typeof(TInterface), () => IocConstruct(typeof(TType)));
        }

        public static T Resolve<T>()
        {
            return (T)Resolve(typeof(T));
        }

        public static object IocConstruct(Type type)
        {
            var constructor = type.GetConstructors().OrderByDescending(c => c.GetParameters().Length).FirstOrDefault();
            if (constructor == null)
                throw new InvalidOperationException("Mvx: " + type.FullName + " has no public constructor");
            var arguments = constructor.GetParameters().Select(p => Resolve(p.ParameterType)).ToArray();
            return constructor.Invoke(arguments);
        }

        public static void Error(string message)
        {
            Console.Error.WriteLine("mvx:Error: " + message);
        }

        private static void Register(Type type, Func<object> factory)
        {
            lock (Sync)
            {
                Factories[type] = factory;
            }
        }

        private static object Resolve(Type type)
        {
            Func<object> factory;
            lock (Sync)
            {
                Factories.TryGetValue(type, out factory);
            }
            if (factory != null)
                return factory();
            if (!type.IsClass || type.IsAbstract)
                throw new InvalidOperationException("Mvx: nothing is registered for " + type.FullName);
            return IocConstruct(type);
        }
    }
}
