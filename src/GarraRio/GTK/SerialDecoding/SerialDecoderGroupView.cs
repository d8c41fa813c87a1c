/*
 * Shows one serial decoder virtual channel as a row holding an icon and the channel name, wrapped
 * in a delete button group. The constructor builds the widgets, binds the name to the view model
 * and themes the text. It then calls Invalidate so the bound values are pushed before ShowAll.
 * Releasing the primary mouse button over the icon or name opens the decoder editor, and the
 * group's up button runs the Delete command. Every widget, binding and event handler is held in
 * one CompositeDisposable that is released on Dispose.
 */
using Velbebex.Common.Types.Drawing;
using Velbebex.MVVM.Base;
using Velbebex.MVVM.GTK.Binding;
using Velbebex.MVVM.GTK;
using Velbebex.ViewModels.SerialDecoding;
using Velbebex.ViewModels.SerialDecoding.Wizard;
using Velbebex.ViewModels.VirtualChannels;
using GarraRio.GTK.Interfaces;
using GarraRio.GTK.Controls;
using GarraRio.GTK.Controls.Themed;
using GarraRio.GTK.Helpers.Definitions;
using GarraRio.GTK.Helpers.Theme;
using System.Linq.Expressions;
using System.Reactive.Disposables;
using Gtk;
using Pango;
using GarraRioViews;

namespace GarraRio.GTK.SerialDecoding;

public class SerialDecoderGroupView : EventBox, IVirtualChannelView
{
  private readonly SerialDecoderGroupViewModel viewModel;
  private readonly CompositeDisposable disposables = new CompositeDisposable();
  private Grid grid;
  private FixedSizedTextBox nameText;
  private ThemedImage icon;
  private ThemedCssProvider cssProvider;
  private DeleteButtonGroup deleteButtons;
  /// <summary>
  /// Copied once from the view model at construction, so ChannelIndex keeps this value even if the
  /// view model's index changes later.
  /// </summary>
  private readonly int channelIndex;
  private readonly Size iconSize = new Size(12, 16);
  
  public SerialDecoderGroupView(SerialDecoderGroupViewModel viewModel)
  {
    this.viewModel = viewModel;
    this.channelIndex = this.viewModel.ChannelIndex;
    this.CreateLayout();
    this.AttachBindings();
    this.ApplyStyles();
    this.viewModel.Invalidate();
    this.ShowAll();
  }
  
  public int ChannelIndex => this.channelIndex;

  private void CreateLayout()
  {
    this.Margin = 0;
    this.WidthRequest = UpDownGroupDimensions.NormalWidth;
    int iconMarginLeft = 5;
    int textMarginRight = 20;
    this.grid = new Grid()
    {
      Halign = Align.Fill,
      Valign = Align.Center
    };
    this.disposables.Add(this.grid);
    this.icon = new ThemedImage(this.viewModel.IconResourceId, 16, 16)
    {
      MarginLeft = 5
    };
    this.disposables.Add(this.icon);
    // This is the width left for the name once the margins and icon width are taken off, which
    // comes to NormalWidth minus 49. If NormalWidth were 200, the text box would get 151.
    int textWidth = UpDownGroupDimensions.NormalWidth - 5 + 1 - (iconMarginLeft + 20 + textMarginRight);
    this.nameText = new FixedSizedTextBox()
    {
      Valign = Align.Center,
      Halign = Align.Start,
      Hexpand = false,
      Vexpand = false,
      WidthRequest = textWidth,
      MarginRight = textMarginRight,
      Ellipsize = EllipsizeMode.Middle,
      CropText = true,
      MaxWidth = textWidth,
      MaxFontSize = FontSizeVariables.FixedTextMaxFontSize,
      MarginLeft = 8,
      ContentText = this.viewModel.VirtualChannelName
    };
    this.disposables.Add(this.nameText);
    this.grid.Attach(this.icon, 0, 0, 1, 1);
    this.grid.Attach(this.nameText, 1, 0, 1, 1);
    // The grid sits in its own EventBox so button releases on the icon and name reach
    // Widget_ButtonReleaseEvent. The matching unsubscription is kept as a disposable.
    EventBox eventBox = new EventBox();
    eventBox.Add(this.grid);
    eventBox.ButtonReleaseEvent += new ButtonReleaseEventHandler(this.Widget_ButtonReleaseEvent);
    this.disposables.Add(Disposable.Create(() => eventBox.ButtonReleaseEvent -= new ButtonReleaseEventHandler(this.Widget_ButtonReleaseEvent)));
    this.deleteButtons = new DeleteButtonGroup(eventBox, this.iconSize, 19, false, true)
    {
      Halign = Align.Fill,
      HeightRequest = UpDownGroupDimensions.SmallHeight
    };
    this.disposables.Add(this.deleteButtons.ThemedUpButton.AttachObserver(this.viewModel.Delete));
    this.disposables.Add(this.deleteButtons);
    this.Add(this.deleteButtons);
  }
  
  private void Widget_ButtonReleaseEvent(object _, ButtonReleaseEventArgs e)
  {
    // Only button 1 opens the editor; releases of other buttons are ignored.
    if (e.Event.Button != 1)
      return;
    this.viewModel.ShowSerialDecoderEditor.Execute(null);
  }

  private void AttachBindings()
  {
    // Keeps nameText.ContentText in step with VirtualChannelName; it needs nameText, so
    // CreateLayout must run first.
    this.disposables.Add(this.nameText.AttachPropertyUp<string>(this.viewModel, () => this.nameText.ContentText, () => this.viewModel.VirtualChannelName));
  }

  private void ApplyStyles()
  {
    this.cssProvider = new ThemedCssProvider();
    this.disposables.Add(this.cssProvider);
    this.cssProvider.ThemeWidget(this.nameText, "velbebex_normal_font_size", false);
  }

  protected override void Dispose(bool disposing)
  {
    if (disposing)
      this.disposables.Dispose();
    base.Dispose(disposing);
  }
}
