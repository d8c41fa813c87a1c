/*
 * Edits a digital group's name with a localized label over an entry. The entry's text is kept in
 * step with the view model's GroupName in both directions, and its border switches between the
 * valid and invalid CSS classes as IsValid changes. Edits in the entry flow up through the Changed
 * handler, and model changes flow down through AttachMethodUp callbacks. Both directions compare
 * before writing, so an update is not echoed back and forth.
 */
using System;
using System.Reactive.Disposables;
using Gtk;
using GarraRio.GTK.Controls;
using Velbebex.MVVM.Base;
using Velbebex.ViewModels.DigitalChannels.Groups;
using static Velbebex.MVVM.Base.ViewModelBaseExtensions;
using static Velbebex.Helpers.Extensions.CompositeDisposableExtensions;
using static Velbebex.MVVM.GTK.GLibLocalizationExtensions;

namespace GarraRioViews;

#pragma warning disable CS8861

internal sealed class DigitalGroupNameEntry : Grid
{
    private readonly DigitalGroupNameViewModel nameViewModel;
    /// <summary>
    /// The two rules share every property except border-color, so switching the class changes only
    /// the border.
    /// </summary>
    private const string Css = @"
        .invalid {
          border-color: {{TextBoxErrorBorderColor}};
          border-style: solid;
          border-width: 1px;
          color: {{MainWindowForegroundColor}};
          font-size: {{$mediumFont}};
          padding: 2px
        }

        .valid {
          border-color: {{TextBoxEnabledBorderColor}};
          border-style: solid;
          border-width: 1px;
          color: {{MainWindowForegroundColor}};
          font-size: {{$mediumFont}};
          padding: 2px
        }
";
    private readonly ThemeCssProvider cssProvider;
    private readonly CompositeDisposable disposables;
    private Label nameLabel;
    private NoClickThroughEntry nameEntry;


    public DigitalGroupNameEntry(DigitalGroupNameViewModel viewModel)
    {
        nameViewModel = viewModel;
        disposables = new CompositeDisposable();
        cssProvider = new ThemeCssProvider(Css, null);
        disposables.Add(cssProvider);
        InitializeComponent();
        InitializeDataBindings();
        InitializeTheme();
    }


    private void InitializeComponent()
    {
        Valign = Align.Start;
        Vexpand = false;

        nameLabel = new Label
        {
            Halign = Align.Start,
            MarginBottom = 5
        };
        Attach(nameLabel, 0, 0, 1, 1);

        nameEntry = new NoClickThroughEntry();
        disposables.Add(nameEntry);
        Attach(nameEntry, 0, 1, 1, 1);
    }


    private void InitializeDataBindings()
    {
        disposables.Add(nameLabel.Localize("CommonTerms.Name"));
        disposables.Add(nameViewModel.AttachMethodUp(() => nameViewModel.GroupName, UpdateEntryText));
        
        disposables.Add(nameViewModel.AttachMethodUp(() => nameViewModel.IsValid, UpdateValidityStyle));
        // Sets the starting text before the Changed handler is attached, so this write cannot
        // reach OnEntryChanged.
        UpdateEntryText(nameViewModel.GroupName);
        SubscribeEntryChanged();
    }


    /// <summary>
    /// Removes the opposite class before adding the new one, so after each call the entry's
    /// validity class matches isValid.
    /// </summary>
    private void UpdateValidityStyle(bool isValid)
    {
        if (isValid)
        {
            nameEntry.StyleContext.RemoveClass("invalid");
            nameEntry.StyleContext.AddClass("valid");
        }
        else
        {
            nameEntry.StyleContext.RemoveClass("valid");
            nameEntry.StyleContext.AddClass("invalid");
        }   
    }


    private void SubscribeEntryChanged()
    {
        nameEntry.Changed += OnEntryChanged;
        disposables.AddDisposeAction(() => nameEntry.Changed -= OnEntryChanged);
    }


    private void OnEntryChanged(object? sender, EventArgs args)
    {
        // The equality check ends the round trip: if setting GroupName calls back into
        // UpdateEntryText, that method finds the text already matching and leaves the entry alone.
        if (nameViewModel.GroupName != nameEntry.Text)
            nameViewModel.GroupName = nameEntry.Text;
    }


    private void UpdateEntryText(string groupName)
    {
        // Writing only on a real difference keeps a model update from raising Changed for text the
        // entry already shows.
        if (nameEntry.Text != groupName)
            nameEntry.Text = groupName;
    }


    private void InitializeTheme()
    {
        var provider = new GarraRio.GTK.Helpers.Theme.ThemedCssProvider();
        disposables.Add(provider);
        provider.ThemeWidget(nameLabel);
        // Gives the entry the class that matches the current IsValid, so the border is correct
        // before any IsValid change arrives.
        cssProvider.ThemeWidget(nameEntry, nameViewModel.IsValid ? "valid" : "invalid");
    }


    protected override void Dispose(bool disposing)
    {
        if (disposing) 
            disposables.Dispose();

        base.Dispose(disposing);
    }
}
