/*
 * Shows a localized caption above a single-line entry that holds a channel's name, and keeps that
 * entry and the view model's ChannelName in sync in both directions. Insert and delete events from
 * the entry buffer copy the text into the view model, and changes to ChannelName are written back
 * into the buffer. Each direction compares the two values before writing, which stops the round
 * trip from looping. IsValid swaps the validName and invalidName CSS classes on the entry to
 * change its border colour.
 */
using System;
using System.Linq.Expressions;
using System.Reactive.Disposables;
using System.Reactive.Linq;
using Gtk;
using Pango;
using Velbebex.MVVM.Base;
using Velbebex.MVVM.GTK;
using Velbebex.ViewModels.ChannelOptions;
using GarraRio.GTK.Controls;
using GarraRio.GTK.Helpers.Theme;
using GarraRioViews;

using static GarraRioViews.FontSizeVariables;

namespace GarraRio.GTK.ChannelOptions
{
  public class ChannelNameView : Grid
  {
    private readonly ChannelNameViewModel _viewModel;
    private FixedSizedTextBox _channelname;
    private NoClickThroughEntry _buttonGroup;

    private readonly CompositeDisposable _disposables = new CompositeDisposable();

    public ChannelNameView(ChannelNameViewModel vm)
    {
      _viewModel = vm;

      SetupViewComponents();
      SetupBindings();
    }

    private void SetupViewComponents()
    {
      // Width is capped at 90, and the min and max font sizes are both medium so the size never
      // changes; overflowing text is cropped rather than ellipsized.
      _channelname = new FixedSizedTextBox
      {
        Halign = Align.Start,
        Hexpand = false,
        Valign = Align.Fill,
        Vexpand = false,
        MaxWidth = 90,
        MinFontSize = MediumFontSize,
        MaxFontSize = MediumFontSize,
        Ellipsize = EllipsizeMode.None,
        CropText = true
      };
      _disposables.Add(_channelname);
      Attach(_channelname, 0, 0, 1, 1);

      // The entry starts empty; its real text is written at the end of SetupBindings.
      _buttonGroup = new NoClickThroughEntry
      {
        MarginTop = 5,
        HeightRequest = 22,
        Text = string.Empty,
        HasFrame = true,
        WidthChars = 5
      };
      Attach(_buttonGroup, 0, 1, 1, 1);

      // Runs here because both widgets must already exist before they can be themed.
      SetupTheming();
    }

    private void SetupTheming()
    {
      // Both providers live only for the ThemeWidget calls inside these using blocks.
      using (var tcp = new ThemedCssProvider())
      {
        using (var tw = new ThemeCssProvider(@"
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
      ", null))
        {
          tcp.ThemeWidget(_channelname);
          // The entry starts with the validName border until OnIsValidChanged first runs.
          tw.ThemeWidget(_buttonGroup, "validName", false);
        }
      }
    }

    private void SetupBindings()
    {
      // oneway
      _disposables.Add(_channelname.Localize(() => _channelname.ContentText, "Channel.ChannelName"));

      // oneway
      _disposables.Add(_viewModel.AttachMethodUp(() => _viewModel.ChannelName, OnChannelNameChanged));

      // oneway
      _disposables.Add(_viewModel.AttachMethodUp(() => _viewModel.IsValid, OnIsValidChanged));

      var buffer = _buttonGroup.Buffer;

      // twoway change channel name when text buffer changes
      _disposables.Add(Observable.FromEventPattern<DeletedTextHandler,DeletedTextArgs>(
        h => buffer.DeletedText += h,
        h => buffer.DeletedText -= h)
         .Subscribe(_ => ChannelName_ValueChanged()));

      _disposables.Add(Observable.FromEventPattern<InsertedTextHandler,InsertedTextArgs>(
        h => buffer.InsertedText += h,
        h => buffer.InsertedText -= h)
         .Subscribe(_ => ChannelName_ValueChanged()));

      // set channel name from view model
      _buttonGroup.Buffer.Text = _viewModel.ChannelName;
    }

    private void OnChannelNameChanged(string value)
    {
      // Skips writes of identical text, which would raise the buffer events again for no change.
      if (_buttonGroup.Buffer.Text != value)
      {
        _buttonGroup.Buffer.Text = value;
      }
    }

    private void OnIsValidChanged(bool isValid)
    {
      // The opposite class is removed before the new one is added, so only one of the two border
      // styles is applied at a time.
      if (isValid)
      {
        if (((Widget) _buttonGroup).StyleContext.HasClass("invalidName"))
        {
          ((Widget) _buttonGroup).StyleContext.RemoveClass("invalidName");
        }
        ((Widget) _buttonGroup).StyleContext.AddClass("validName");
      }
      else
      {
        if (((Widget)_buttonGroup).StyleContext.HasClass("validName"))
        {
          ((Widget) _buttonGroup).StyleContext.RemoveClass("validName");
        }
        ((Widget) _buttonGroup).StyleContext.AddClass("invalidName");
      }
    }

    private void ChannelName_ValueChanged()
    {
      // This guard, together with the one in OnChannelNameChanged, stops an update from bouncing
      // back and forth between the view model and the buffer.
      if (_viewModel.ChannelName != _buttonGroup.Buffer.Text)
      {
        _viewModel.ChannelName = _buttonGroup.Buffer.Text;
      }
    }

    protected override void Dispose(bool disposing)
    {
      if (disposing)
      {
        _disposables.Dispose();
      }

      base.Dispose(disposing);
    }
  }
}
