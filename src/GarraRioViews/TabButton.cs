using Gdk;
using Gtk;
using Velbebex.Services.Themes;
using Velbebex.ViewModels.Dialogs.GuidedFlow;
using Velbebex.MVVM.Base;
using GarraRio.GTK;
using GarraRio.GTK.Controls.Themed;
using GarraRio.GTK.Controls;
using System.Linq.Expressions;
using Velbebex.Services.Extensions;
using System.Reactive.Disposables;
using Velbebex.MVVM;
using Velbebex.Common.Types.Drawing;

namespace GarraRioViews
{
    /// <summary>
    /// A tab button that shows a 20×20 icon above a localized label, sized through TabWidth. The
    /// constructor builds the content, binds the icon to the view model's icon resource id and
    /// applies the CSS. Theme then calls IsSelectedPropertyChange once, so the first class and icon
    /// state match IsSelected. Each later selection change swaps the CSS class between tab_button
    /// and tab_button_selected and updates the icon's state.
    /// </summary>
    internal sealed class TabButton : ThemedGridButton
    {
        #region Fields

        private ThemeCssProvider gtkThemeStyling;
        private LocalizedLabel label;
        private ThemedImage Icon;
        private FixedBox LabelHolder;
        private int width;
        private readonly ValidatingTabViewModelBase viewModel;
        /// <summary>
        /// The label holder is attached on this side of the icon, which puts it below the icon.
        /// </summary>
        private readonly PositionType anchorPosition = PositionType.Bottom;

        private string template =>
@"
@define-color tabNormalForegroungColor {{OptionsPanelTabButtonNormalForegroundColor}};
@define-color tabHoverBackgroundColor {{OptionsPanelTabButtonHoverBackgroundColor}};
@define-color tabHoverForegroundColor {{OptionsPanelTabButtonHoverForegroundColor}};
@define-color tabSelectedBackgroundColor {{OptionsPanelTabButtonSelectedBackgroundColor}};
@define-color tabSelectedForegroundColor {{OptionsPanelTabButtonSelectedForegroundColor}};

.tab_button { 
  color: @tabHoverForegroundColor;
  background-color: transparent;
  border: none;
  box-shadow: none;
  font-size: {{$mediumFont}};
}

.tab_button * {
  color: @tabHoverForegroundColor;
  background-color: transparent;
}


.tab_button_selected {
  background-color: transparent;
  border: none;
}

.tab_button_selected * {
  color: @tabSelectedForegroundColor;
}
";
        #endregion Fields
        #region Constructors

        public TabButton(ValidatingTabViewModelBase viewModel) : base(false, Align.Center, Align.Center)
        {
            this.viewModel = viewModel;
            InitializeContent();
            AttachViewModel();
            Theme();
        }

        #endregion Constructors
        #region Initialize

        private void AttachViewModel()
        {
            // Keeps the icon's mask in step with TabIconResourceId. The binding is released
            // through the base class's Disposable.
            Disposable.Add(viewModel.AttachMethodUp(() => viewModel.TabIconResourceId, (data) => SetImage(data)));
        }

        /// <summary>
        /// Called to a) change the width of the button, and then b) change the width of relevant internal components.
        /// </summary>
        private void ChangeWidth()
        {
            // The same width goes to the button, the label, its holder and the content grid, so
            // the label cannot make the tab wider.
            WidthRequest = width;
            label.WidthRequest = width;
            if (LabelHolder != null)
            {
                LabelHolder.WidthRequest = width;
            }
            ContentGrid.WidthRequest = width;
        }

        public int TabWidth
        {
            get => width;
            set
            {
                // Setting the same width again does nothing. This lets OptionsTabTray assign the
                // width on every allocation without relaying out each time.
                if (width != value)
                {
                    width = value;
                    ChangeWidth();
                }
            }
        }

        public string LabelText
        {
            // The label text comes from this localization key. It starts as the view model's
            // TabLabelResourceId.
            get => label.LocalizationKey;
            set => label.LocalizationKey = value; 
        }


        #endregion Initialize
        #region Overrides

        protected override void IsSelectedPropertyChange()
        {
            if (IsSelected)
            {
                UseIcon(ThemedIconState.Pressed);
                // The CSS class is removed before the other is added, so the widget never carries
                // both classes.
                StyleContext.RemoveClass("tab_button");
                StyleContext.AddClass("tab_button_selected");
            }
            else
            {
                UseIcon(ThemedIconState.Idle);
                StyleContext.RemoveClass("tab_button_selected");
                StyleContext.AddClass("tab_button");
            }
        }

        private void UseIcon(ThemedIconState highlightingState)
        {
            // A completed step always shows the Negative icon state, whatever the selection.
            // Otherwise the state follows selection: Pressed or Idle.
            Icon.CurrentState = viewModel.StepCompleted? ThemedIconState.Negative : highlightingState;
        }

        #endregion Overrides
        #region Buildup and visuals
        private void InitializeContent()
        {
            // The label and the icon have to exist before AttachLabelAndIcon places them in the
            // grid.
            CreateLabel();
            CreateIcon();
            AttachLabelAndIcon();
        }

        private void CreateLabel()
        {
            // LineWrap is false, so the label stays on one line within the width given by
            // ChangeWidth.
            label = new LocalizedLabel() { LineWrapMode = Pango.WrapMode.Word, LineWrap = false , LocalizationKey = viewModel.TabLabelResourceId};
			Disposable.Add(label);

			LabelHolder = new FixedBox(true, false);
            LabelHolder.Add(label);
        }


        private void CreateIcon()
        {
			int size = 20;
			Icon = new ThemedImage(viewModel.TabIconResourceId, false, size, size);
			Disposable.Add(Icon);


			// The grid's 4-pixel top margin and 3-pixel row spacing position the icon and leave
			// the gap above the label.
			Icon.HeightRequest = size;
			ContentGrid.MarginTop = 4;
			ContentGrid.RowSpacing = 3u;
		}

        private void AttachLabelAndIcon()
        {
            if(Icon == null)
            {
                ContentGrid.Attach(label, 0, 0, 1, 1);
            }
            else
            {
                ContentGrid.Attach(Icon, 0, 0, 1, 1);
                // Places the label holder next to the icon on the side given by anchorPosition,
                // which is below it.
                ContentGrid.AttachNextTo(LabelHolder, Icon, anchorPosition, 1, 1);
            }
            
            ContentGrid.Hexpand = false;

            // Applies the current width once the parts are in the grid. At this point the width
            // field still has its default of 0.
            ChangeWidth();
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing)
                gtkThemeStyling.Dispose();
            base.Dispose(disposing);
        }

        #endregion Buildup and visuals
        #region Styling

        private void Theme()
        {
            gtkThemeStyling = new ThemeCssProvider(template, null);
            // Gives this widget and its whole subtree the tab_button class. The provider is kept
            // so that Dispose can release it.
            gtkThemeStyling.ApplyThemeToWidgetTree(this, new[] { "tab_button" });
            StyleContext.Invalidate();

            // Sets the first CSS class and icon state from the current value of IsSelected.
            IsSelectedPropertyChange();
        }

        private void SetImage(string resource) => Icon.MaskResourceId = resource;

        #endregion Styling
    }
}
