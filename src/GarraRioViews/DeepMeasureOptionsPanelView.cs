/*
 * Builds the deep-measure options panel: an enabled option and a Delete button on one row, then a
 * localized name caption, a name entry, a cycle decoder input and a between-time-rulers option
 * stacked in a vertical box. The constructor runs Initialise, which creates the widgets, then
 * Bind, which wires them to the view model, and only then calls Invalidate on the view model. Bind
 * uses the widgets that Initialise created, so that order is needed. The name travels both ways:
 * edits in the entry's buffer are written to the view model's Name, and Name changes are written
 * back into the buffer, with equality checks on both sides keeping a value from bouncing between
 * them. Child views and subscriptions are collected in one CompositeDisposable that is released on
 * dispose.
 */
using System;
using System.Diagnostics.CodeAnalysis;
using System.Reactive.Linq;
using System.Reactive.Disposables;
using Gtk;
using Pango;
using Velbebex.ViewModels.OptionsPanel;
using Velbebex.MVVM.ViewLocation;
using Velbebex.MVVM.Base;
using Velbebex.MVVM.GTK;
using Velbebex.MVVM.GTK.Binding;
using Velbebex.MVVM.IoC;
using Velbebex.MVVM.Resources;
using GarraRio.GTK.Controls;
using GarraRio.GTK.Controls.Themed;
using GarraRio.GTK.DeepMeasure;
using GarraRio.GTK.Helpers;
using GarraRio.GTK.Helpers.Theme;
using Velbebex.ViewModels.DeepMeasure;
using Color=Velbebex.Common.Types.Drawing.Color;

namespace GarraRioViews;

internal sealed class DeepMeasureOptionsPanelView : OptionsPanelViewBase<DeepMeasureOptionsPanelViewModel>
{
    #region Fields

    private readonly DeepMeasureOptionsPanelViewModel _deepMeasureViewModel;

    private readonly IViewLocator _viewLocator;

    private DeepMeasureEnabledOptionView _enabledView;
    private BetweenTimeRulersOptionView _betweenTimeRulersView;
    private FixedSizedTextBox _nameLabel;
    private NoClickThroughEntry _nameTextBox;
    private CycleDecoderInputView _decoderInputView;
    private FixedButton _deleteButton;

    private readonly CompositeDisposable _disposable = new ();

    /// <summary>Public constructor for the DeepMeasureOptionsPanelView class.</summary>
    public DeepMeasureOptionsPanelView(DeepMeasureOptionsPanelViewModel viewModel)
        : base(viewModel, false)
    {
        _deepMeasureViewModel = viewModel;

        // Resolved once from the IoC container and used to create the views for the child view
        // models below.
        _viewLocator = VelbebexIoC.Default.Resolve<IViewLocator>();

        Initialise();

        Bind();

        _deepMeasureViewModel.Invalidate();
    }

    #endregion

    #region Private Methods

    /// <summary>Intialises the child views.</summary>
    private void Initialise()
    {
        VBox internalVBox = new()
                            {
                                Valign = Align.Start,
                                Halign = Align.Fill,
                                MarginLeft = 10,
                                MarginTop = 10,
                                MarginBottom = 10,
                                MarginRight = 10,
                            };

        HBox topRow = new()
                      {
                          Halign = Align.Start,
                      };

        // The cast gives null if the locator returns any other view type; the width, disposal and
        // packing lines below use the result as it is.
        _enabledView = _viewLocator.CreateView(_deepMeasureViewModel.EnabledOptionViewModel) as DeepMeasureEnabledOptionView;
        _enabledView!.WidthRequest = 124;
        _disposable.Add(_enabledView);
        topRow.PackStart(_enabledView!, false, false, 0);

        // The Delete button sits on the same row, right of the enabled option, with a 6 pixel gap.
        _deleteButton = new(true, true)
                        {
                            MarginLeft = 6,
                            HeightRequest = 22,
                            WidthRequest = 59,
                        };
        topRow.PackStart(_deleteButton, false, false, 0);
        _disposable.Add(_deleteButton);
        // The value returned by Localize is kept in _disposable next to the button itself, so the
        // caption binding is disposed with the panel.
        _disposable.Add(_deleteButton.Localize("CommonTerms.Delete"));

        internalVBox.PackStart(topRow, false, false, 0);

        // Min and max font size are both the medium size, so the caption keeps one size; text
        // beyond MaxWidth 190 is cropped rather than ellipsized.
        _nameLabel = new()
                     {
                         Halign = Align.Start,
                         Hexpand = false,
                         Valign = Align.Fill,
                         Vexpand = false,
                         MarginTop = 15,
                         MaxWidth = 190,
                         MinFontSize = FontSizeVariables.MediumFontSize,
                         MaxFontSize = FontSizeVariables.MediumFontSize,
                         Ellipsize = EllipsizeMode.None,
                         CropText = true,
                     };
        _disposable.Add(_nameLabel);
        internalVBox.PackStart(_nameLabel, false, false, 0);

        _nameTextBox = new ()
                       {
                           MarginTop = 5,
                           HeightRequest = 22,
                           HasFrame = true,
                           Halign = Align.Start,
                           WidthChars = 5,
                           WidthRequest = 126
                       };

        internalVBox.PackStart(_nameTextBox, false, false, 0);

        _decoderInputView = _viewLocator.CreateView(_deepMeasureViewModel.CycleDecoderInputViewModel) as CycleDecoderInputView;
        _disposable.Add(_decoderInputView);
        internalVBox.PackStart(_decoderInputView, false, false, 0);

        _betweenTimeRulersView = _viewLocator.CreateView(_deepMeasureViewModel.BetweenTimeRulersOptionViewModel) as BetweenTimeRulersOptionView;
        _disposable.Add(_betweenTimeRulersView!);
        internalVBox.PackStart(_betweenTimeRulersView, false, false, 0);

        SetContent(internalVBox);

        ApplyStyling();
    }

    /// <summary>
    /// The name label is themed with the shared provider. The entry gets the inline CSS, with its
    /// class picked from IsNameValid as it stands at this moment; later changes are handled by
    /// IsNameValidChanged, which swaps between the same two classes. The {{...}} placeholders are
    /// left for ThemeCssProvider to fill, and both providers are disposed once theming is done.
    /// </summary>
    private void ApplyStyling()
    {
        // Apply css styles
        const string css = @"
        .invalidName {
          border-color: {{TextBoxErrorBorderColor}};
          border-style: solid;
          border-width: 1px;
          color: {{MainWindowForegroundColor}};
          font-size: {{$mediumFont}};
          padding: 1
        }

        .validName {
          border-color: {{TextBoxEnabledBorderColor}};
          border-style: solid;
          border-width: 1px;
          color: {{MainWindowForegroundColor}};
          font-size: {{$mediumFont}};
          padding: 1
        }
      ";

        using (ThemedCssProvider themedCssProvider = new())
        {
            using
            (ThemeCssProvider
                cssLoader = new (css))
            {
                themedCssProvider.ThemeWidget(_nameLabel);
                cssLoader.ThemeWidget(_nameTextBox, _deepMeasureViewModel.IsNameValid ? "validName" : "invalidName", false);
            }
        }
    }

    [MemberNotNull(nameof(_nameLabel))]
    [MemberNotNull(nameof(_nameTextBox))]
    private void Bind()
    {
        // Every binding result goes into _disposable, so each one ends when the panel is disposed.
        _disposable.Add(this.Localize(() => Title, "Toolbars.DeepMeasure.Label"));
        // The view model's ChannelName is shown as the panel's ContentText.
        _disposable.Add(_deepMeasureViewModel.AttachMethodUp(() => _deepMeasureViewModel.ChannelName, channelName => ContentText = channelName));
        _disposable.Add(_nameLabel.Localize(() => _nameLabel.ContentText, "CommonTerms.Name"));
        _disposable.Add(_deepMeasureViewModel.AttachMethodUp(() => _deepMeasureViewModel.Name, UpdateNameInView));
        _disposable.Add(_deepMeasureViewModel.AttachMethodUp(() => _deepMeasureViewModel.IsNameValid, IsNameValidChanged));
        // Clicking Delete runs the view model's Delete.
        _disposable.Add(_deleteButton.AttachObserver(_deepMeasureViewModel.Delete));
        var textBuffer = _nameTextBox.Buffer;
        // Deletions and insertions in the buffer both lead to NameEntryChanged, so typing, pasting
        // and erasing all reach the view model. Wrapping the events in observables puts the
        // matching unsubscribe into the returned disposable.
        _disposable.Add(Observable.FromEventPattern<DeletedTextHandler, DeletedTextArgs>(
                                h => textBuffer.DeletedText += h,
                                h => textBuffer.DeletedText -= h)
                            .Subscribe(_ =>
                            {
                                NameEntryChanged();
                            }));
        _disposable.Add(Observable.FromEventPattern<InsertedTextHandler, InsertedTextArgs>(
                                h => textBuffer.InsertedText += h,
                                h => textBuffer.InsertedText -= h)
                            .Subscribe(_ =>
                            {
                                NameEntryChanged();
                            }));

        // Set after the subscriptions exist, so this write also passes through NameEntryChanged;
        // once the buffer equals Name, the check there leaves the view model alone.
        _nameTextBox.Buffer.Text = _deepMeasureViewModel.Name;
    }
    /// <summary>
    /// Writing the buffer fires its delete and insert events and so reaches NameEntryChanged.
    /// Skipping equal values keeps that round trip from starting when nothing has changed.
    /// </summary>
    private void UpdateNameInView(string newValue)
    {
        if (_nameTextBox.Buffer.Text != newValue)
        {
            _nameTextBox.Buffer.Text = newValue;
        }
    }

    /// <summary>
    /// Mirrors UpdateNameInView: Name is only assigned when the buffer holds a different string,
    /// which stops the view model pushing the same value back.
    /// </summary>
    private void NameEntryChanged()
    {
        if (_deepMeasureViewModel.Name != _nameTextBox.Buffer.Text)
        {
            _deepMeasureViewModel.Name = _nameTextBox.Buffer.Text;
        }
    }

    /// <summary>
    /// Each class is removed before the other is added, so only one of validName and invalidName is
    /// on the entry at a time.
    /// </summary>
    private void IsNameValidChanged(bool nameIsValid)
    {
        if (nameIsValid)
        {
            _nameTextBox.StyleContext.RemoveClass("invalidName");
            _nameTextBox.StyleContext.AddClass("validName");
        }
        else
        {
            _nameTextBox.StyleContext.RemoveClass("validName");
            _nameTextBox.StyleContext.AddClass("invalidName");
        }
    }

    protected override void Dispose(bool disposing)
    {
        if (disposing)
        {
            _disposable.Dispose();
        }

        base.Dispose(disposing);
    }

    #endregion
}
