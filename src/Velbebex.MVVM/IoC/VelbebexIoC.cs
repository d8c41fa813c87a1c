using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace Velbebex.MVVM.IoC
{
    /// <summary>
    /// The dependency container. Registrations are singletons: the first Resolve creates the instance
    /// (through the factory, or the [IoCConstructor] constructor, or the public constructor with the
    /// most resolvable parameters) and later Resolves return the same instance. Registering a service
    /// type again replaces the earlier registration. A concrete class that is not registered resolves
    /// as if it had been registered as itself. Names: no name, "VelbebexIoC.DefaultInstanceName" and
    /// <see cref="DefaultInstanceName"/> reach the same registrations.
    /// </summary>
    public class VelbebexIoC
    {
        /// <summary>The name of the default registrations.</summary>
        public const string DefaultInstanceName = "VelbebexIoC.DefaultInstanceName";

        private static readonly Lazy<VelbebexIoC> _default = new Lazy<VelbebexIoC>(CreateDefault);

        private readonly object _sync = new object();
        private readonly Dictionary<string, Dictionary<Type, Registration>> _registrations =
            new Dictionary<string, Dictionary<Type, Registration>>();

        /// <summary>The application's container.</summary>
        public static VelbebexIoC Default => _default.Value;

        /// <summary>Registers <typeparamref name="TImplementation"/> as the service <typeparamref name="TService"/>.</summary>
        public IRegistration Register<TService, TImplementation>() where TImplementation : TService
        {
            return Register(typeof(TService), typeof(TImplementation), null);
        }

        /// <summary>Registers a class as itself.</summary>
        public IRegistration Register<TService>()
        {
            return Register(typeof(TService), typeof(TService), null);
        }

        /// <summary>Registers a class as itself under a name.</summary>
        public IRegistration Register<TService>(string name)
        {
            return Register(typeof(TService), typeof(TService), name);
        }

        /// <summary>Registers an existing instance as the service <typeparamref name="TService"/>.</summary>
        public IRegistration RegisterInstance<TService>(TService instance)
        {
            var registration = (Registration)Register(typeof(TService), instance?.GetType() ?? typeof(TService), null);
            registration.SetInstance(instance);
            return registration;
        }

        /// <summary>Registers <paramref name="implementationType"/> as <paramref name="serviceType"/> under a name.</summary>
        public IRegistration Register(Type serviceType, Type implementationType, string name = null)
        {
            if (serviceType == null) throw new ArgumentNullException(nameof(serviceType));
            if (implementationType == null) throw new ArgumentNullException(nameof(implementationType));
            var registration = new Registration(this, serviceType, implementationType);
            lock (_sync)
            {
                Table(name, true)[serviceType] = registration;
            }
            return registration;
        }

        /// <summary>Whether <typeparamref name="TService"/> has a registration.</summary>
        public bool IsRegistered<TService>(string name = null) => IsRegistered(typeof(TService), name);

        /// <summary>Whether the type has a registration.</summary>
        public bool IsRegistered(Type serviceType, string name = null)
        {
            lock (_sync)
            {
                var table = Table(name, false);
                return table != null && table.ContainsKey(serviceType);
            }
        }

        /// <summary>The instance registered for <typeparamref name="TService"/>.</summary>
        public TService Resolve<TService>() => (TService)Resolve(typeof(TService), null);

        /// <summary>The instance registered for <typeparamref name="TService"/> under a name.</summary>
        public TService Resolve<TService>(string name) => (TService)Resolve(typeof(TService), name);

        /// <summary>The instance registered for the type under a name (the default registrations when null).</summary>
        public object Resolve(Type serviceType, string name = null)
        {
            Registration registration;
            lock (_sync)
            {
                var table = Table(name, false);
                if (table == null || !table.TryGetValue(serviceType, out registration))
                {
                    if (!IsDefaultName(name) && IsRegistered(serviceType))
                        return Resolve(serviceType);
                    if (serviceType.IsAbstract || serviceType.IsInterface || serviceType.IsPrimitive ||
                        serviceType == typeof(string) || serviceType.ContainsGenericParameters)
                    {
                        throw new InvalidOperationException(
                            $"VelbebexIoC: no registration for {serviceType.FullName}" +
                            (IsDefaultName(name) ? "" : $" named '{name}'"));
                    }
                    registration = new Registration(this, serviceType, serviceType);
                    Table(name, true)[serviceType] = registration;
                }
            }
            return registration.GetInstance();
        }

        /// <summary>Removes every registration (used by tests).</summary>
        public void Clear()
        {
            lock (_sync)
            {
                _registrations.Clear();
            }
        }

        /// <summary>
        /// The application's container, with the framework's services registered (the program may
        /// register its own over them): the event publisher, the view locator, the synchronizer, the
        /// application disposables and a tracing exception handler.
        /// </summary>
        private static VelbebexIoC CreateDefault()
        {
            var container = new VelbebexIoC();
            container.Register<Velbebex.Common.Types.Events.IEventPublisher, Velbebex.Common.Types.Events.EventPublisher>();
            container.Register<ViewLocation.IViewLocator, ViewLocation.ViewLocator>();
            container.Register<Interfaces.ISynchronizer, Base.Synchronizer>();
            container.Register<Interfaces.IApplicationDisposables, Base.ApplicationDisposables>();
            container.Register<Interfaces.ISynchronizedExceptionHandler, ExceptionManager.TracingExceptionHandler>();
            container.Register<Resources.Localizer>();
            return container;
        }

        private static bool IsDefaultName(string name) =>
            string.IsNullOrEmpty(name) || name == DefaultInstanceName;

        private Dictionary<Type, Registration> Table(string name, bool create)
        {
            var key = IsDefaultName(name) ? DefaultInstanceName : name;
            if (!_registrations.TryGetValue(key, out var table) && create)
            {
                table = new Dictionary<Type, Registration>();
                _registrations[key] = table;
            }
            return table;
        }

        private object Create(Type type)
        {
            var constructors = type.GetConstructors(BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.Instance);
            var chosen = constructors.FirstOrDefault(c => c.GetCustomAttributes(typeof(IoCConstructorAttribute), false).Any())
                         ?? constructors.Where(c => c.IsPublic)
                             .OrderByDescending(c => c.GetParameters().Length)
                             .FirstOrDefault(c => c.GetParameters().All(CanResolve))
                         ?? constructors.FirstOrDefault(c => c.GetParameters().Length == 0);
            if (chosen == null)
                throw new InvalidOperationException($"VelbebexIoC: no usable constructor for {type.FullName}");
            var arguments = chosen.GetParameters()
                .Select(p => p.HasDefaultValue && !CanResolve(p) ? p.DefaultValue : Resolve(p.ParameterType))
                .ToArray();
            try
            {
                return chosen.Invoke(arguments);
            }
            catch (TargetInvocationException e) when (e.InnerException != null)
            {
                throw new InvalidOperationException($"VelbebexIoC: creating {type.FullName} failed: {e.InnerException.Message}", e.InnerException);
            }
        }

        private bool CanResolve(ParameterInfo parameter)
        {
            var type = parameter.ParameterType;
            if (IsRegistered(type)) return true;
            if (parameter.HasDefaultValue) return true;
            return type.IsClass && !type.IsAbstract && type != typeof(string) && !type.ContainsGenericParameters &&
                   !typeof(Delegate).IsAssignableFrom(type);
        }

        private sealed class Registration : IRegistration
        {
            private readonly VelbebexIoC _container;
            private readonly Type _serviceType;
            private readonly Type _implementationType;
            private readonly object _sync = new object();
            private Func<Type, object> _factory;
            private object _instance;
            private bool _created;

            public Registration(VelbebexIoC container, Type serviceType, Type implementationType)
            {
                _container = container;
                _serviceType = serviceType;
                _implementationType = implementationType;
            }

            public IRegistration Factory(Func<Type, object> factory)
            {
                lock (_sync)
                {
                    _factory = factory;
                    _created = false;
                    _instance = null;
                }
                return this;
            }

            public IRegistration PreCreateInstance()
            {
                GetInstance();
                return this;
            }

            public void SetInstance(object instance)
            {
                lock (_sync)
                {
                    _instance = instance;
                    _created = true;
                }
            }

            public object GetInstance()
            {
                lock (_sync)
                {
                    if (!_created)
                    {
                        _instance = _factory != null ? _factory(_implementationType) : _container.Create(_implementationType);
                        _created = true;
                    }
                    return _instance;
                }
            }
        }
    }
}
