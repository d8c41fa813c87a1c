/*
 * Maps view model types to view types and builds views by reflection. GetViewType walks the base
 * type chain, trying at each level the exact type and then its open generic definition, and checks
 * interfaces only after that. CreateView falls back to the first argument's own type when the
 * given type has no view. Construct then picks a non-private constructor that fits the arguments
 * and fills any remaining parameters with defaults.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace Velbebex.MVVM.ViewLocation
{
    /// <summary>
    /// The <see cref="IViewLocator"/>: a table from view model types to view types. A view model's
    /// view is found by its exact type first, then by its base types and interfaces. Views are built by
    /// the public constructor whose parameters fit the given arguments.
    /// </summary>
    public class ViewLocator : IViewLocator
    {
        /// <summary>
        /// One lock guards the table, so registration and lookup may happen on different threads.
        /// </summary>
        private readonly object _sync = new object();
        private readonly Dictionary<Type, Type> _views = new Dictionary<Type, Type>();

        public Gtk.Window MainView { get; set; }

        public void Register<TViewModel, TView>() => Register(typeof(TViewModel), typeof(TView));

        public void Register(Type viewModelType, Type viewType)
        {
            if (viewModelType == null) throw new ArgumentNullException(nameof(viewModelType));
            if (viewType == null) throw new ArgumentNullException(nameof(viewType));
            lock (_sync)
            {
                // A second registration for the same view model type replaces the first.
                _views[viewModelType] = viewType;
            }
        }

        public bool IsRegistered(Type viewModelType) => GetViewType(viewModelType) != null;

        public bool IsRegistered<TViewModel>() => IsRegistered(typeof(TViewModel));

        public Type GetViewType(Type viewModelType)
        {
            if (viewModelType == null) return null;
            lock (_sync)
            {
                for (var type = viewModelType; type != null; type = type.BaseType)
                {
                    if (_views.TryGetValue(type, out var view)) return view;
                    // An open generic registration fills in the type arguments. For example, with
                    // ListViewModel<> mapped to ListView<>, ListViewModel<int> gets ListView<int>.
                    // A view that is not generic is returned as it is.
                    if (type.IsGenericType && _views.TryGetValue(type.GetGenericTypeDefinition(), out view))
                        return view.IsGenericTypeDefinition ? view.MakeGenericType(type.GetGenericArguments()) : view;
                }
                // Interfaces match only by exact type, not by generic definition, and their order
                // is whatever GetInterfaces returns.
                foreach (var face in viewModelType.GetInterfaces())
                {
                    if (_views.TryGetValue(face, out var view)) return view;
                }
            }
            return null;
        }

        public object CreateView(Type viewModelType, params object[] args)
        {
            // A null args array becomes one null argument, so a constructor taking a single
            // nullable parameter can still be chosen.
            args ??= new object[] { null };
            var viewType = GetViewType(viewModelType)
                           ?? (args.Length > 0 && args[0] != null ? GetViewType(args[0].GetType()) : null);
            if (viewType == null)
                throw new InvalidOperationException($"ViewLocator: no view registered for {viewModelType?.FullName}");
            return Construct(viewType, args);
        }

        public object CreateView(Type viewModelType, object viewModel)
        {
            return CreateView(viewModelType, new[] { viewModel });
        }

        public object CreateView(object viewModel)
        {
            if (viewModel == null) throw new ArgumentNullException(nameof(viewModel));
            return CreateView(viewModel.GetType(), viewModel);
        }

        public object CreateView<TViewModel>(TViewModel viewModel)
        {
            // The runtime type is used when the view model is not null; otherwise the static type
            // is used.
            return CreateView(viewModel?.GetType() ?? typeof(TViewModel), viewModel);
        }

        public Gtk.Widget CreateWidget(object viewModel, params object[] extraArgs)
        {
            if (viewModel == null) throw new ArgumentNullException(nameof(viewModel));
            var args = new object[] { viewModel }.Concat(extraArgs ?? Array.Empty<object>()).ToArray();
            // The view model is always the first constructor argument. A view that is not a
            // Gtk.Widget gives null here.
            return CreateView(viewModel.GetType(), args) as Gtk.Widget;
        }

        private static object Construct(Type viewType, object[] args)
        {
            // A candidate must take at least as many parameters as there are arguments, and each
            // argument must fit its parameter. Every parameter past the arguments must have a
            // default or be params. The fewest extra parameters wins, then the higher Score. For a
            // FooViewModel argument, (FooViewModel) scores 2 and beats (object) at 1, while
            // (FooViewModel, int x = 0) ranks after both.
            var candidates = viewType.GetConstructors(BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.Instance)
                .Where(c => !c.IsPrivate)
                .Select(c => new { Constructor = c, Parameters = c.GetParameters() })
                .Where(c => c.Parameters.Length >= args.Length &&
                            c.Parameters.Skip(args.Length).All(p => p.HasDefaultValue || IsParams(p)) &&
                            c.Parameters.Take(args.Length).Select((p, i) => Fits(p, args[i])).All(ok => ok))
                .OrderBy(c => c.Parameters.Length - args.Length)
                .ThenByDescending(c => Score(c.Parameters, args))
                .ToList();
            if (candidates.Count == 0)
            {
                throw new InvalidOperationException(
                    $"ViewLocator: {viewType.FullName} has no constructor for ({string.Join(", ", args.Select(a => a?.GetType().Name ?? "null"))})");
            }

            var chosen = candidates[0];
            // Parameters past the arguments take their default value, or an empty array for a
            // params parameter.
            var values = chosen.Parameters.Select((p, i) =>
                i < args.Length ? args[i] : IsParams(p) ? Array.CreateInstance(p.ParameterType.GetElementType(), 0) : p.DefaultValue).ToArray();
            try
            {
                return chosen.Constructor.Invoke(values);
            }
            catch (TargetInvocationException e) when (e.InnerException != null)
            {
                // Rethrows the constructor's own exception with its original stack trace instead
                // of the reflection wrapper.
                System.Runtime.ExceptionServices.ExceptionDispatchInfo.Capture(e.InnerException).Throw();
                throw;
            }
        }

        private static bool IsParams(ParameterInfo parameter) => parameter.IsDefined(typeof(ParamArrayAttribute), false);

        private static bool Fits(ParameterInfo parameter, object argument)
        {
            var type = parameter.ParameterType;
            // Null fits any reference type or Nullable<T>, so null fails for an int parameter but
            // fits an int? parameter.
            if (argument == null) return !type.IsValueType || Nullable.GetUnderlyingType(type) != null;
            if (type.IsInstanceOfType(argument)) return true;
            // Any two of the listed numeric types count as fitting each other, for example an int
            // argument for a double parameter.
            return IsNumeric(type) && IsNumeric(argument.GetType());
        }

        private static int Score(ParameterInfo[] parameters, object[] args)
        {
            var score = 0;
            for (var i = 0; i < args.Length; i++)
            {
                // An exact type match scores 2, an assignable one scores 1, and a null argument
                // scores 0.
                if (args[i] != null && parameters[i].ParameterType == args[i].GetType()) score += 2;
                else if (args[i] != null && parameters[i].ParameterType.IsInstanceOfType(args[i])) score += 1;
            }
            return score;
        }

        private static bool IsNumeric(Type type) =>
            type == typeof(int) || type == typeof(uint) || type == typeof(double) || type == typeof(float) ||
            type == typeof(long) || type == typeof(short) || type == typeof(byte);
    }
}
