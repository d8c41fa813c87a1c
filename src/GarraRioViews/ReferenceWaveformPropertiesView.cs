/*
 * Builds the editing panel for one reference waveform. A top row holds a name entry and a colour
 * picker, and three value boxes for scale, offset and delay follow, each bound to a view-model
 * value, its range and previous/next commands. Name text flows both ways: buffer insert and delete
 * events push the text into ChannelName, and ChannelName changes are written back to the buffer
 * only when they differ, so the two do not keep feeding each other. Other view-model flags toggle
 * visibility, sensitivity and the valid/invalid CSS class on the entry. The constructor order
 * matters, because the bindings and theming use widgets that InitializeComponent and BuildContent
 * create.
 */
using System;
using System.Linq.Expressions;
using System.Reactive.Disposables;
using System.Reactive.Linq;
using System.Windows.Input;
using Gtk;
using Velbebex.Common.Types.Engineering;
using Velbebex.Common.Types.Ranges;
using Velbebex.ViewModels.ReferenceWaveforms;
using Velbebex.MVVM.Base;
using Velbebex.MVVM.GTK;
using GarraRio.GTK.Controls;
using GarraRio.GTK.Helpers.Extensions;
using GarraRio.GTK.ReferenceWaveforms;
using Localization =  Velbebex.Interfaces.Localization;

namespace GarraRioViews;

internal sealed class ReferenceWaveformPropertiesView : VBox
{
    private Label _nameLabel;
    private NoClickThroughEntry _name;
    private Label _colourLabel;
    private readonly ReferenceWaveformPropertiesViewModel _vm;
    private readonly CompositeDisposable _signalDisposables = new CompositeDisposable();
    private readonly CompositeDisposable _resourceDisposables = new CompositeDisposable();
    private LabelledPlusMinusValueBox<ReferenceWaveformPropertiesViewModel> _verticalScale;
    private LabelledPlusMinusValueBox<ReferenceWaveformPropertiesViewModel> _verticalOffset;
    private LabelledPlusMinusValueBox<ReferenceWaveformPropertiesViewModel> _horizontalDelay;
    private ThemeCssProvider _theme;

    /// <summary>
    /// CSS template handed to ThemeCssProvider in RegisterResources. The validName and invalidName
    /// classes differ only in border colour, and OnNameValidChanged swaps between them.
    /// </summary>
    private string XmlTheme = @"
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
        .validName:selected {
          background-color: {{TextBoxEnabledBorderColor}};
        }
      ";


    public ReferenceWaveformPropertiesView(ReferenceWaveformPropertiesViewModel vm)
    {
        _vm = vm;
        InitializeComponent();
        BuildContent();
        CreateNameBinding();
        RegisterResources();
        // Invalidate is called last, after every binding and buffer subscription is in place.
        _vm.Invalidate();
    }

    private void EntryOnInsertedText(object o, InsertedTextArgs args)
    {
        OnTextChann();
    }

    private void OnDeletedText(object o, DeletedTextArgs args)
    {
        OnTextChann();
    }

    private void OnTextChann()
    {
        var buffer = _name?.Buffer?.Text;
        if (buffer == null) return;

        // When OnNameChanged writes to the buffer, these buffer events fire again; the equality
        // check stops that write from assigning the same value back.
        if (_vm.ChannelName != buffer) _vm.ChannelName = buffer;
    }

    private void CreateNameBinding()
    {
        _resourceDisposables.Add(_nameLabel.Localize(Localization.Common.ReferenceWaveforms.ReferenceWaveformName));
        _resourceDisposables.Add(_verticalScale.CaptionLabel.Localize(Localization.Common.ReferenceWaveforms.Scale));
        _resourceDisposables.Add(_verticalOffset.CaptionLabel.Localize(Localization.Common.ReferenceWaveforms.Offset));
        _resourceDisposables.Add(_horizontalDelay.CaptionLabel.Localize("ReferenceWaveforms.Delay"));
        // After showing, the digital rule is reapplied, because ShowAll would otherwise make the
        // scale and offset boxes visible even for a digital waveform.
        _resourceDisposables.Add(_vm.AttachMethodUp(x => x.IsVisible, b =>
        {
            if (b)
            {
                this.ShowAndEnableShowAll();
                ShowAll();
            }
            else
            {
                this.HideAndDisableShowAll();
            }

            OnDigitalChanged(_vm.IsDigital);
        }));
        _resourceDisposables.Add(_vm.AttachMethodUp(x => x.ChannelName, OnNameChanged));
        _resourceDisposables.Add(_vm.AttachMethodUp(x => x.IsChannelNameValid, OnNameValidChanged));
        _resourceDisposables.Add(_vm.AttachMethodUp(x => x.CanEditScaleOffset, OnCanEditScaleOffsetChanged));
        _resourceDisposables.Add(_vm.AttachMethodUp(x => x.IsDigital, OnDigitalChanged));
        _resourceDisposables.Add(_vm.AttachMethodUp(x => x.IsDelayVisible, b =>
        {
            if (b)
            {
                _horizontalDelay.ShowAndEnableShowAll();
                _horizontalDelay.ShowAll();
            }
            else
            {
                _horizontalDelay.HideAndDisableShowAll();
            }

        }));
        // The buffer is captured once, so the remove handlers detach from the same buffer the add
        // handlers were attached to.
        var buffer = _name.Buffer;
        _resourceDisposables.Add(Observable
            .FromEventPattern<DeletedTextHandler, DeletedTextArgs>(x => buffer.DeletedText += x,
                x => buffer.DeletedText -= x).Subscribe(x => OnDeletedText(x.Sender, x.EventArgs)));
        _resourceDisposables.Add(Observable
            .FromEventPattern<InsertedTextHandler, InsertedTextArgs>(x => buffer.InsertedText += x,
                x => buffer.InsertedText -= x)
            .Subscribe(x => EntryOnInsertedText(x.Sender, x.EventArgs)));
    }

    private void OnDigitalChanged(bool b)
    {            
        // Scale and offset show only for a non-digital waveform while the panel itself is visible;
        // with IsDigital true, both stay hidden whatever IsVisible is.
        _verticalScale.Visible = !b && _vm.IsVisible;
        _verticalOffset.Visible = !b && _vm.IsVisible;
    }

    private void OnCanEditScaleOffsetChanged(bool b)
    {
        // The one flag controls all three boxes, the delay box included.
        _horizontalDelay.Sensitive = b;
        _verticalScale.Sensitive = b;
        _verticalOffset.Sensitive = b;
    }

    private void OnNameValidChanged(bool b)
    {
        var context = _name?.StyleContext;
        if (context == null) return;
        if (b)
        {
            // The two classes are kept mutually exclusive, so only one border colour applies at a
            // time.
            if (context.HasClass("invalidName")) context.RemoveClass("invalidName");
            context.AddClass("validName");
        }
        else
        {
            if (context.HasClass("validName")) context.RemoveClass("validName");
            context.AddClass("invalidName");
        }
    }

    private void OnNameChanged(string s)
    {
        var buffer = _name?.Buffer;
        if (buffer == null) return;
        if (buffer.Text != s) buffer.Text = s;
    }

    private void BuildContent()
    {
        AddVerticalScaleParameter();
        AddVerticalOffsetParameter();
        AddTimeOffsetParameter();
    }
    private void RegisterResources()
    {
        // The provider is added to the disposables as it is assigned, so it is released together
        // with the widgets.
        _resourceDisposables.Add(_theme = new ThemeCssProvider(XmlTheme));
        _theme.ThemeWidget(_colourLabel, "velbebex_medium_font_size");
        _theme.ThemeWidget(_nameLabel, "velbebex_medium_font_size");
        _theme.ThemeWidget(_name, "validName");
    }

    /// <summary>
    /// Creates one labelled plus/minus box bound to the given value and range expressions, with the
    /// previous and next commands for stepping, and appends it to this VBox. Because boxes are
    /// appended in call order, BuildContent fixes the vertical order as scale, then offset, then
    /// delay.
    /// </summary>
    private LabelledPlusMinusValueBox<ReferenceWaveformPropertiesViewModel> AddParameter(Expression<Func<ReferenceWaveformPropertiesViewModel, EngineeringNumber>> p,Expression<Func<ReferenceWaveformPropertiesViewModel, Range<EngineeringNumber>>> r, ICommand prev, ICommand next)
    {
        var box = new LabelledPlusMinusValueBox<ReferenceWaveformPropertiesViewModel>(false, 0,
            _vm, p, r, prev,
            next, 3);
        _resourceDisposables.Add(box);
        box.CaptionLabel.MarginBottom = 2;
        box.MarginTop = 12;box.PlusMinusGroup.WidthRequest = 126;
        Add(box);
        _resourceDisposables.Add(box);
        return box;
    }

    private void AddTimeOffsetParameter()
    {
        _horizontalDelay = AddParameter(vm => vm.Delay, vm=>vm.DelayRange, _vm.DelayPrevious,
            _vm.DelayNext);
    }
    private void AddVerticalScaleParameter()
    {
        _verticalScale = AddParameter(vm => vm.Scale, vm=>vm.ScaleRange, _vm.ScalePrevious,
            _vm.ScaleNext);
    }

    private void AddVerticalOffsetParameter()
    {
        _verticalOffset = AddParameter(vm => vm.Offset, vm=>vm.OffsetRange, _vm.OffsetPrevious,
            _vm.OffsetNext);
    }
    /// <summary>
    /// Sets fixed sizes and builds the top row: a name column with a label above the entry, and a
    /// colour column with a label above a ColorSelectControl bound to Colour. The row is packed
    /// without expanding, so the value boxes added later sit beneath it.
    /// </summary>
    private void InitializeComponent()
    {
        Homogeneous = false;
        WidthRequest = 192;
       Valign = Align.Start;
        MarginStart = 9;

        HBox top = new HBox(false, 0) {Halign = Align.Start, Valign= Align.Start, Spacing = 6};
        _resourceDisposables.Add(top);
        VBox nameBox = new VBox(false, 0){Halign = Align.Start};
        _resourceDisposables.Add(nameBox);
        _nameLabel = new Label{HeightRequest = 15, Halign = Align.Start, MarginTop = 15};
            
        _resourceDisposables.Add(_nameLabel);
        nameBox.Add(_nameLabel);
        _name = new NoClickThroughEntry{Halign = Align.Start, WidthChars = 5, WidthRequest = 92,HeightRequest = 22,MarginTop = 5};
        _resourceDisposables.Add(_name);
        nameBox.Add(_name);
        top.Add(nameBox);
        VBox colourBox = new VBox(false, 0) {Valign = Align.Start};
        _resourceDisposables.Add(colourBox);
        _colourLabel = new Label{HeightRequest = 15, Halign = Align.Start, MarginTop = 15};
        _resourceDisposables.Add(_colourLabel);
        colourBox.Add(_colourLabel);
        _resourceDisposables.Add(_colourLabel.Localize("CommonTerms.Colour"));
        var colourSelect = new ColorSelectControl<ReferenceWaveformPropertiesViewModel>(_vm, x => x.Colour)
        {
            WidthRequest = 92, HeightRequest = 22, MarginTop = 5, MarginBottom = 0, Halign = Align.Start,MarginStart = 0
        };
        _resourceDisposables.Add(colourSelect);
        colourBox.Add(colourSelect);
        top.Add(colourBox);
        PackStart(top, false, false, 2);
    }

    protected override void Dispose(bool disposing)
    {
        if (disposing)
        {
            // Both groups are released only on explicit disposal, which among other things
            // unsubscribes the buffer event handlers.
            _signalDisposables.Dispose();
            _resourceDisposables.Dispose();
        }

        base.Dispose(disposing);
    }
}
