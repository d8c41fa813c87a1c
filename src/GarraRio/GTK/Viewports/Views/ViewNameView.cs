/*
 * Edits a viewport's name in a text entry under a localized title and marks the entry as valid or
 * invalid. The view model's Name is copied into the entry once. After that, a two-way property
 * binding driven by the entry's Changed event keeps the two in step. A separate handler on
 * IsValidViewportName swaps the entry between the validName and invalidName CSS classes, which are
 * both defined in one provider applied to the entry.
 */
using System;
using System.Reactive.Disposables;
using System.Reactive.Linq;
using Gtk;
using GarraRio.GTK.Controls;
using GarraRio.GTK.Helpers.Theme;
using GarraRioViews;
using Velbebex.MVVM.Base;
using Velbebex.MVVM.GTK;
using Velbebex.MVVM.GTK.Binding;
using Velbebex.ViewModels.ViewRelated;
using Velbebex.ViewModels.Viewports.ViewsOptionsPanel;
using Label = Gtk.Label;

namespace GarraRio.GTK.Viewports.Views;

public class ViewNameView : Grid
{
    private Label _labelName;
    private Entry _nameEntry;
    private ThemeCssProvider _cssStylistTextBox;
    private readonly ViewNameViewModel _vm;
    private readonly CompositeDisposable _eventHandlers = new();

    public ViewNameView(ViewNameViewModel vm)
    {
        _vm = vm;
        Build();
        Bind();
        Localize();
    }

    private void Build()
    {
        Hexpand = true;
        Vexpand = false;
        Halign = Align.Fill;
        Valign = Align.Start;
        MarginBottom = 15;
        
        _labelName = new Label 
        { 
            Halign = Align.Start,
            Hexpand = true,
            Valign = Align.End,
            HeightRequest = 15
        };
        
        _nameEntry = new NoClickThroughEntry
        {
            MarginTop = 5,
            HeightRequest = 22,
            Text = string.Empty,
            HasFrame = true,
            WidthChars = 15
        };
        
        Attach(_labelName, 0, 0, 1, 1);
        Attach(_nameEntry, 0, 1, 1, 1);
    }

    private void Bind()
    {
        // Both classes set a 1px solid border and the same padding and font size. Only the colours
        // differ, so the entry keeps its size when its style changes.
        _cssStylistTextBox = new ThemeCssProvider(
            """

            .invalidName {
              border-color: {{TextBoxErrorBorderColor}};
              border-style: solid;
              border-width: 1px;
              font-size: {{$mediumFont}};
              padding: 1px
            }

            .validName {
              border-color: {{TextBoxEnabledBorderColor}};
              border-style: solid;
              border-width: 1px;
              color: {{MainWindowForegroundColor}};
              font-size: {{$mediumFont}};
              padding: 1px
            }
            .validName:selected {
              background-color: {{TextBoxEnabledBorderColor}};
            }

            """, null);
        
        _eventHandlers.Add(_cssStylistTextBox);
        _cssStylistTextBox.ThemeWidget(_nameEntry, "validName", false);

        var cssStylist = new ThemedCssProvider();
        cssStylist.ThemeWidget(_labelName);
        _eventHandlers.Add(cssStylist);
    }

    private void Localize()
    {
        _eventHandlers.Add(_labelName.Localize("Viewports.ViewportName"));
        _eventHandlers.Add(_vm.AttachMethodUp<bool>(() => _vm.IsValidViewportName, SelectStyle));
        // The initial text is written before the binding attaches its Changed handler, so this
        // assignment is not pushed back through the binding.
        _nameEntry.Buffer.Text = _vm.Name;
        // The handler is added to Changed only when the binding subscribes. It is removed when
        // that subscription is disposed along with _eventHandlers.
        var textBoxSender = Observable.FromEventPattern<EventHandler, EventArgs>(
            eventHandler => _nameEntry.Changed += eventHandler,
            eventHandler => _nameEntry.Changed -= eventHandler);

        _eventHandlers.Add(_nameEntry.AttachProperty(_vm, () => _nameEntry.Text,
            textBoxSender, () => _vm.Name));
    }

    private void SelectStyle(bool isValid)
    {
        // After either branch, exactly one of validName and invalidName is on the entry, so only
        // one border style applies at a time.
        if (isValid)
        {
            if (_nameEntry.StyleContext.HasClass("invalidName"))
            {
                _nameEntry.StyleContext.RemoveClass("invalidName");
            }
            _nameEntry.StyleContext.AddClass("validName");
        }
        else
        {
            if (_nameEntry.StyleContext.HasClass("validName"))
            {
                _nameEntry.StyleContext.RemoveClass("validName");
            }
            _nameEntry.StyleContext.AddClass("invalidName");
        }
    }

    /// <summary>
    /// Disposing the bag also detaches the Changed handler, the validity subscription and the
    /// localization.
    /// </summary>
    protected override void Dispose(bool disposing)
    {
        if (disposing)
        {
            _eventHandlers.Dispose();
        }
        base.Dispose(disposing);
    }
}
