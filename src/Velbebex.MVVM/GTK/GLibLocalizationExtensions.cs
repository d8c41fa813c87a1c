using System;
using System.Linq;
using System.Linq.Expressions;
using System.Reactive.Disposables;
using System.Reflection;
using Gtk;
using Velbebex.MVVM.Base;
using Velbebex.MVVM.Extensions;
using Velbebex.MVVM.IoC;
using Velbebex.MVVM.Resources;

namespace Velbebex.MVVM.GTK
{
    /// <summary>
    /// Fills widgets with localized text and keeps it up to date: each form sets the text now and again
    /// after every language change (and, for the forms that take view model properties, after every
    /// change of those properties), on the GTK main thread, until the returned object is disposed.
    /// A key may be a plain key, <c>"{}text"</c> (literal text) or <c>"{Key}rest"</c> (the text of
    /// Key followed by rest); see <see cref="Localizer.GetString(string)"/>.
    /// Without a target expression the text goes to the widget's natural text property: a Label's text,
    /// a Button's label, a Window's title, else the first of ContentText, Text, Label, Title that the
    /// widget has; an Image gets the image of the key.
    /// </summary>
    public static class GLibLocalizationExtensions
    {
        private static readonly string[] TextProperties = { "ContentText", "Text", "Label", "LabelProp", "Title" };

        /// <summary>The localizer in <see cref="VelbebexIoC.Default"/>.</summary>
        public static Localizer Localizer => VelbebexIoC.Default.Resolve<Localizer>();

        /// <summary>Shows the text of <paramref name="key"/> in the widget.</summary>
        public static IDisposable Localize(this Widget widget, string key)
        {
            return Localize(widget, key, false);
        }

        /// <summary>Shows the text of <paramref name="key"/> in the widget; as Pango markup when <paramref name="useMarkup"/>.</summary>
        public static IDisposable Localize(this Widget widget, string key, bool useMarkup)
        {
            if (widget is Image image) return Localize(image, key, -1, -1);
            return Bind(widget, () => Localizer.GetString(key), DefaultSetter(widget, useMarkup));
        }

        /// <summary>Shows the image of <paramref name="key"/> at the given size (-1: the image's own size).</summary>
        public static IDisposable Localize(this Image image, string key, int width, int height)
        {
            return Bind(image, () => key, k => SetImage(image, k, width, height));
        }

        /// <summary>
        /// Shows the text of <paramref name="key"/> with its {0}, {1}... placeholders filled by the
        /// values of <paramref name="arguments"/>, which are followed on <paramref name="viewModel"/>.
        /// </summary>
        public static IDisposable Localize(this Widget widget, string key, ViewModelBase viewModel,
            params Expression<Func<object>>[] arguments)
        {
            var getters = arguments.Select(PropertyWatch.Getter).ToArray();
            return Bind(widget, () => Localizer.GetString(key, getters.Select(g => g()).ToArray()),
                DefaultSetter(widget, false), viewModel, arguments);
        }

        /// <summary>Writes the text of <paramref name="key"/> into the property that <paramref name="target"/> names.</summary>
        public static IDisposable Localize(this Widget widget, Expression<Func<object>> target, string key)
        {
            return Bind(widget, () => Localizer.GetString(key), TargetSetter(target));
        }

        /// <summary>
        /// Writes into the target property the text of <paramref name="key"/> with its {0}, {1}...
        /// placeholders filled by the values of <paramref name="arguments"/>, which are followed on
        /// <paramref name="viewModel"/>.
        /// </summary>
        public static IDisposable Localize(this Widget widget, Expression<Func<object>> target, string key,
            ViewModelBase viewModel, params Expression<Func<object>>[] arguments)
        {
            var getters = (arguments ?? Array.Empty<Expression<Func<object>>>()).Select(PropertyWatch.Getter).ToArray();
            return Bind(widget, () => Localizer.GetString(key, getters.Select(g => g()).ToArray()),
                TargetSetter(target), viewModel, arguments);
        }

        /// <summary>
        /// Writes into the target property the resource object of <paramref name="key"/> (see
        /// <see cref="Localizer.GetObject"/>: the bytes of an image, or a text) passed through
        /// <paramref name="converter"/>, e.g. image bytes made into a <c>Gdk.PixbufAnimation</c>.
        /// </summary>
        public static IDisposable Localize<T>(this Widget widget, Expression<Func<T>> target, Func<object, T> converter,
            string key)
        {
            if (converter == null) throw new ArgumentNullException(nameof(converter));
            return Bind(widget, () => converter(Localizer.GetObject(key)), value => target.SetValue(value));
        }

        /// <summary>Writes the text of <paramref name="key"/>, passed through <paramref name="converter"/>, into the target property.</summary>
        public static IDisposable Localize(this Widget widget, Expression<Func<object>> target, string key,
            Func<string, string> converter)
        {
            return Bind(widget, () => converter(Localizer.GetString(key)), TargetSetter(target));
        }

        /// <summary>
        /// Writes into the target property the text of the key that <paramref name="converter"/> makes
        /// from the values of <paramref name="arguments"/> (a key, "{}text" or "{Key}rest"); runs again
        /// whenever one of those view model properties changes.
        /// </summary>
        public static IDisposable Localize(this Widget widget, Expression<Func<object>> target, ViewModelBase viewModel,
            Expression<Func<object>>[] arguments, Func<object[], string> converter)
        {
            var getters = (arguments ?? Array.Empty<Expression<Func<object>>>()).Select(PropertyWatch.Getter).ToArray();
            return Bind(widget, () => Localizer.GetString(converter(getters.Select(g => g()).ToArray())),
                TargetSetter(target), viewModel, arguments);
        }

        /// <summary>As the form with a target, writing into the widget's natural text property.</summary>
        public static IDisposable Localize(this Widget widget, ViewModelBase viewModel,
            Expression<Func<object>>[] arguments, Func<object[], string> converter)
        {
            var getters = (arguments ?? Array.Empty<Expression<Func<object>>>()).Select(PropertyWatch.Getter).ToArray();
            return Bind(widget, () => Localizer.GetString(converter(getters.Select(g => g()).ToArray())),
                DefaultSetter(widget, false), viewModel, arguments);
        }

        /// <summary>
        /// The core of every form: computes the text now and after each language change or change of
        /// the watched properties, and hands it to <paramref name="apply"/> on the main thread.
        /// </summary>
        public static IDisposable Bind<T>(Widget widget, Func<T> text, Action<T> apply,
            ViewModelBase viewModel = null, LambdaExpression[] watched = null)
        {
            var disposables = new CompositeDisposable();
            var destroyed = false;
            void OnDestroyed(object sender, EventArgs e) => destroyed = true;

            void Apply()
            {
                if (destroyed || disposables.IsDisposed) return;
                apply(text());
            }

            if (widget != null)
            {
                widget.Destroyed += OnDestroyed;
                disposables.Add(Disposable.Create(() => widget.Destroyed -= OnDestroyed));
            }

            disposables.Add(Localizer.CultureChanged.Subscribe(_ => Synchronizer.Current.InvokeOnMainThread(Apply)));
            if (watched != null)
            {
                foreach (var expression in watched.Where(e => e != null))
                    disposables.Add(PropertyWatch.Watch(viewModel, expression, Apply));
            }

            Synchronizer.Current.InvokeOnMainThread(Apply);
            return disposables;
        }

        /// <summary>The setter that writes text into the widget's natural text property.</summary>
        public static Action<string> DefaultSetter(Widget widget, bool useMarkup)
        {
            switch (widget)
            {
                case null:
                    return _ => { };
                case Label label:
                    return text =>
                    {
                        if (useMarkup)
                            label.Markup = text;
                        else
                            label.Text = text;
                    };
                case Image image:
                    return key => SetImage(image, key, -1, -1);
            }

            for (var type = widget.GetType(); type != null && type != typeof(object); type = type.BaseType)
            {
                foreach (var name in TextProperties)
                {
                    var property = type.GetProperty(name, BindingFlags.Public | BindingFlags.Instance | BindingFlags.DeclaredOnly);
                    if (property != null && property.PropertyType == typeof(string) && property.CanWrite &&
                        property.GetIndexParameters().Length == 0)
                    {
                        return text => property.SetValue(widget, text);
                    }
                }
            }
            return _ => { };
        }

        /// <summary>The setter that writes text into the member named by a lambda such as <c>() => label.Text</c>.</summary>
        public static Action<string> TargetSetter(LambdaExpression target)
        {
            if (target == null) throw new ArgumentNullException(nameof(target));
            return text => target.SetValue(text);
        }

        private static void SetImage(Image image, string key, int width, int height)
        {
            if (!(Localizer.GetObject(key) is byte[] data)) return;
            try
            {
                var pixbuf = width > 0 && height > 0 ? new Gdk.Pixbuf(data, width, height) : new Gdk.Pixbuf(data);
                image.Pixbuf = pixbuf;
            }
            catch (GLib.GException)
            {
                // Not an image: leave the widget as it is.
            }
        }
    }
}
