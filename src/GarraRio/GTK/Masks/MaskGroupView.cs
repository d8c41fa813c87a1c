/*
 * Shows one mask group as a GTK widget: an icon and the mask name sit in a clickable event box,
 * wrapped in an UpDownGroup with both arrow buttons hidden. The constructor builds the widgets,
 * attaches bindings that push the view model's name and channel colour into the text and icon, and
 * applies theme CSS. Every widget, binding and handler removal goes into one CompositeDisposable,
 * which Dispose releases. A primary-button release anywhere on the icon or name runs the view
 * model's ShowPanel command.
 */
using System.Reactive.Disposables;
using Gtk;
using Pango;
using GarraRio.GTK.Controls;
using GarraRio.GTK.Controls.Themed;
using GarraRio.GTK.Helpers.Definitions;
using GarraRio.GTK.Helpers.Theme;
using Velbebex.Common.Types.Drawing;
using Velbebex.MVVM.Base;
using Velbebex.MVVM.GTK.Binding;
using Velbebex.ViewModels.Masks;
using Color = Velbebex.Common.Types.Drawing.Color;


namespace GarraRio.GTK.Masks;

public class MaskGroupView : EventBox
    {
        private readonly Velbebex.ViewModels.Masks.MaskGroupViewModel viewModel;
        private readonly CompositeDisposable disposables = new CompositeDisposable();
        private readonly Size iconSize = new Size(12, 16);

        public MaskGroupView(Velbebex.ViewModels.Masks.MaskGroupViewModel viewModel)
        {
	        this.viewModel = viewModel;
	        BuildUi();
	        SetupBindings();
	        ApplyTheme();
	        // Runs after SetupBindings, so any change notification it raises reaches the name and
	        // colour bindings.
	        this.viewModel.Invalidate();
	        ShowAll();
        }

          public string MaskName => viewModel.MaskName;

        #region UI

        private GarraRio.GTK.Controls.FixedSizedTextBox maskNameText;

        private Grid layoutGrid;
        private ThemedImage icon;

        private void BuildUi()
        {
	        Margin = 0;
	        WidthRequest = UpDownGroupDimensions.NormalWidth;

	        const int margin = 5;
	        const int spacing = 20;
	        layoutGrid = new Grid()
	        {
		        Halign = Align.Fill,
		        Valign = Align.Center
	        };
	        disposables.Add(layoutGrid);

	        icon = new ThemedImage(viewModel.IconResourceId,16,16)
	        {
		        MarginLeft = margin
	        };
	        disposables.Add(icon);

	        // Reduces to NormalWidth - 49: subtract 5, add 1, then subtract 5 + 20 + 20 = 45; for
	        // example, a NormalWidth of 200 gives 151.
	        var textWidth = UpDownGroupDimensions.NormalWidth - margin + 1 - (margin + spacing + spacing);
	        maskNameText = new FixedSizedTextBox()
	        {
		        Valign = Align.Center,
		        Halign = Align.Start,
		        Hexpand = false,
		        Vexpand = false,
		        WidthRequest = textWidth,
		        MarginRight = spacing,
		        Ellipsize = EllipsizeMode.Middle,
		        CropText = true,
		        MaxWidth = 55,
		        MaxFontSize = GarraRioViews.FontSizeVariables.FixedTextMaxFontSize,
		        MarginLeft = margin + 3,
		        ContentText = viewModel.MaskName
	        };
	        disposables.Add(maskNameText);

	        layoutGrid.Attach(icon, 0, 0, 1, 1);
	        layoutGrid.Attach(maskNameText, 1, 0, 1, 1);
	        // The collection initializer adds layoutGrid as the event box's child, so clicks on
	        // either the icon or the name reach OnButtonReleased.
	        var eventBox = new EventBox() { layoutGrid };
	        eventBox.ButtonReleaseEvent += OnButtonReleased;
	        // Detaches the click handler when the disposables are released, so disposal leaves no
	        // subscription from the event box to this view.
	        disposables.Add(Disposable.Create(() =>
	        {
		        eventBox.ButtonReleaseEvent -= OnButtonReleased;
	        }));


	        upDownGroup = new GarraRio.GTK.Controls.UpDownGroup(eventBox, upButtonVisible: false, downButtonVisible: false,
		        buttonWidth: 25, false, true)
	        {
		        Halign = Align.Fill, 
		        HeightRequest = UpDownGroupDimensions.SmallHeight
	        };
	        disposables.Add(upDownGroup);
	        Add(upDownGroup);
        }

        private void OnButtonReleased(object sender, ButtonReleaseEventArgs args)
        {
	        // Only button 1, normally the primary button, opens the panel; other buttons return
	        // without setting RetVal, so their events keep propagating.
	        if (args.Event.Button != 1)
	        {
		        return;
	        }
	        viewModel.ShowPanel.Execute(null);
	        // Handled, so the window's click-elsewhere handler does not close the panel just opened.
	        args.RetVal = true;
        }

        #endregion

        #region Bindings

        private void SetupBindings()
        {
	        // Keeps maskNameText.ContentText following viewModel.MaskName; the initializer only
	        // set the starting value.
	        disposables.Add(maskNameText.AttachPropertyUp<string>(viewModel, () => maskNameText.ContentText, () => viewModel.MaskName));
			
            // Calls UpdateIconColour with the new value each time ChannelColour changes,
            // recolouring the icon.
            disposables.Add(viewModel.AttachMethodUp<MaskGroupViewModel,Color>(() => viewModel.ChannelColour, UpdateIconColour));
        }
          #endregion

          #region Themes

        private GarraRio.GTK.Helpers.Theme.ThemedCssProvider cssProvider;
        private GarraRio.GTK.Controls.UpDownGroup upDownGroup;



        private void ApplyTheme()
        {
	        cssProvider = new ThemedCssProvider();
	        disposables.Add(cssProvider);
	        cssProvider.ThemeWidget(maskNameText, "velbebex_normal_font_size");
        }
        #endregion

        #region Overrides

        /// <summary>
        /// Managed children are released only when disposing is true, not on the finalizer path.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
	        if (disposing)
	        {
		        disposables.Dispose();
	        }

	        base.Dispose(disposing);
        }

        #endregion


        #region EventHandlers

        private void UpdateIconColour(Color colour)
        {
	        icon.PredeterminedColor = colour;
        }

        #endregion

    }
