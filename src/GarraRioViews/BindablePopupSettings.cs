/*
 * Popup settings that can also carry a localization binder. The binder is a function that takes a
 * target object and an expression naming a property, and returns a disposable binding. PopupWindow
 * prefers this binder over a resource-id title. The copy constructor takes its values through the
 * base class and leaves the binder null.
 */
using System;
using System.Linq.Expressions;
using Velbebex.Services.PopupService;

namespace GarraRioViews;

internal sealed class BindablePopupSettings : PopupSettingsBase
{
    private Func<object, Expression<Func<object>>, IDisposable>? localizationBinder;

    public Func<object, Expression<Func<object>>, IDisposable>? LocalizationBinder
    {
        get => localizationBinder;
        set => localizationBinder = value;
    }

    public BindablePopupSettings()
    {
    }

    public BindablePopupSettings(IPopupSettings settings) : base(settings)
    {
    }
}
