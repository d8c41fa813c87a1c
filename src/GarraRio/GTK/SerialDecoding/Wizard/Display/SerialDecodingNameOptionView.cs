/*
 * Shows a labelled text entry for the decoding's name and keeps it in sync with the view model in
 * both directions. Typing writes Name, and changes to Name or IsValid in the view model update the
 * entry's text and its border style class. Each direction compares values before writing, so an
 * update echoed back from the other side stops instead of bouncing back and forth. On disposal the
 * Changed handler is detached and all subscriptions are disposed together.
 */
using System;
using System.Reactive.Disposables;

using Gtk;

using Velbebex.MVVM.Base;
using Velbebex.MVVM.GTK;
using Velbebex.ViewModels.SerialDecoding.Wizard.Display;

using GarraRio.GTK.Controls;
using GarraRio.GTK.Controls.MultiState;
using GarraRio.GTK.Helpers.Theme;

using GarraRioViews;

namespace GarraRio.GTK.SerialDecoding.Wizard.Display
{
  public class SerialDecodingNameOptionView : Grid
  {
    private readonly SerialDecodingNameOptionViewModel _viewModel;
    private readonly CompositeDisposable               _disposable  = new CompositeDisposable();
    private          Label                             _nameLabel;
    private          NoClickThroughEntry               _nameEntryBox;

    public SerialDecodingNameOptionView(SerialDecodingNameOptionViewModel vm)
    {
      _viewModel = vm;

      BuildView();
      RegisterLocalisations();
    }

    private void BuildView()
    {
      ColumnHomogeneous = true;
      RowHomogeneous    = false;
      
      Halign = Align.Fill;
      Valign = Align.Start;
      Hexpand     = true;
      Vexpand     = false;

      var nameColumn = new Box(Orientation.Vertical, 0)
      {
        Halign     = Align.Start,
        Valign     = Align.Start,
        Hexpand    = true,
      };

      Attach(nameColumn, 0, 0, 2, 2);

      _nameLabel = new Label
      {
        Halign    = Align.Start,
        Valign    = Align.Start,
        Hexpand   = false,
        Vexpand   = false,
        HeightRequest = 15,
        Text          = string.Empty
      };

      Attach(_nameLabel, 0, 0, 1, 1);
      
      _nameEntryBox = new NoClickThroughEntry
      {
        Halign  = Align.Fill,
        Valign  = Align.Start,
        Hexpand = true,
        Vexpand = false,
        MarginTop     = 5,
        HeightRequest = 22,
        Text          = _viewModel.Name,
        HasFrame      = true
      };

      // Typing in the entry is forwarded to the view model through OnEntryBoxChanged.
      _nameEntryBox.Changed += OnEntryBoxChanged;

      Attach(_nameEntryBox, 0, 1, 1, 1);
      
      SetTheme();
      ShowAll();
    }
    
    private void SetTheme()
    {
      // The two classes differ only in the border colour token. SetValidity switches between them
      // by name, so these names must match the strings used there.
      const string nameStyles = @"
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
      }";

      using (var cssProvider = new ThemedCssProvider())
      {
        using (var nameCssProvider = new ThemeCssProvider(nameStyles, null))
        {
          cssProvider.ThemeWidget(_nameLabel);
          // The entry starts with validName; later validity changes replace this class.
          nameCssProvider.ThemeWidget(_nameEntryBox, "validName");
        }
      }
    }

    private void RegisterLocalisations()
    {
      _disposable.Add(_nameLabel.Localize("SerialDecoding.Name"));
      // Pushes Name changes from the view model into the entry. The subscription is kept until
      // disposal.
      _disposable.Add(_viewModel.AttachMethodUp(() => _viewModel.Name, SetName));
      _disposable.Add(_viewModel.AttachMethodUp(() => _viewModel.IsValid, SetValidity));
    }

    private void SetName(string name)
    {
      // Skipping identical text avoids raising Changed, which would otherwise send the same value
      // back to the view model.
      if (_nameEntryBox.Text.Equals(name) == false)
      {
        _nameEntryBox.Text = name;
      }
    }

    private void OnEntryBoxChanged(object sender, EventArgs args)
    {
        // Name must not be null here, because Equals is called on it. An unchanged value is not
        // written back.
        if (_viewModel.Name.Equals(_nameEntryBox.Text) == false)
        {
            _viewModel.Name = _nameEntryBox.Text;
        }
    }
    
    private void SetValidity(bool isValid)
    {
      // Both classes are removed first, so exactly one of them is present afterwards whatever the
      // previous state was.
      _nameEntryBox.StyleContext.RemoveClass("validName");
      _nameEntryBox.StyleContext.RemoveClass("invalidName");
      _nameEntryBox.StyleContext.AddClass(isValid ? "validName" : "invalidName");
    }

    protected override void Dispose(bool disposing)
    {
      if (disposing)
      {
        // The handler is detached explicitly because it was attached with += and is not part of
        // _disposable.
        _nameEntryBox.Changed -= OnEntryBoxChanged;
        _disposable.Dispose();
      }

      base.Dispose(disposing);
    }
  }
}
