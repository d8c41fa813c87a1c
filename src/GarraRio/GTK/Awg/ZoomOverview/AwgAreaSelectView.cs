/*
 * Builds one themed image-and-label button that triggers area-select mode on its view model and
 * shows that mode as a selected style. The constructor runs widget creation, theming and bindings
 * in that order, because the last two both work on the button created first. It then calls
 * Invalidate once the bindings exist, so any values it pushes reach them. The grid's width follows
 * the button's label collapse: it is narrow when the label is collapsed and wider otherwise. The
 * button, the CSS provider, the event unsubscription and both bindings all go into one
 * CompositeDisposable that Dispose releases.
 */
using System.Collections.Generic;
using System.Reactive.Disposables;
using Velbebex.Interfaces;
using Velbebex.MVVM.Base;
using Velbebex.MVVM.GTK;
using Velbebex.MVVM.GTK.Binding;
using Gdk;
using Gtk;
using GarraRio.GTK.Helpers;
using GarraRio.GTK.Controls.Themed;
using GarraRio.GTK.Helpers.Theme;
using Velbebex.ViewModels.Awg.ZoomOverview;
using GarraRioViews;

namespace GarraRio.GTK.Awg.ZoomOverview
{
    public class AwgAreaSelectView : Grid
    {
        private readonly AwgAreaSelectViewModel viewModel;
        /// <summary>
        /// Everything the view creates or subscribes to is added here, so disposing the view
        /// releases it all together.
        /// </summary>
        private readonly CompositeDisposable disposables = new CompositeDisposable();
        /// <summary>
        /// The image size is only read once, when DoWidgets constructs the button.
        /// </summary>
        private readonly int imageWidth = 24;
        private readonly int imageHeight = 16;
        private readonly string labelResourceKey = "SigGen.AwgAreaSelect";
        private readonly string imageResourceKey = "IconsImages.Awg_Zoom_104x64";
        /// <summary>
        /// These are the two width requests chosen by OnLabelCollapseChanged: 110 with the label
        /// shown and 40 when it is collapsed.
        /// </summary>
        private readonly int expandedWidth = 110;

        private readonly int collapsedWidth = 40;
        /// <summary>
        /// Double-brace placeholders are substituted before the stylesheet is applied, and
        /// {{$disabled}} takes its value from the engine built in Theme. The toggleButtonSelected
        /// rules replace the normal colours while the mode is on, but hovering or pressing still
        /// switches to the hover and pressed colours.
        /// </summary>
        private readonly string css = @"
@define-color fb_fg_normal {{ButtonNormalForegroundColor}};
@define-color fb_bg_normal {{ButtonNormalBackgroundColor}};
@define-color fb_border_normal {{ButtonNormalBorderColor}};
@define-color fb_fg_hover {{ButtonHoverForegroundColor}};
@define-color fb_bg_hover {{ButtonHoverBackgroundColor}};
@define-color fb_fg_pressed {{ButtonPressedForegroundColor}};
@define-color fb_bg_pressed {{ButtonPressedBackgroundColor}};
@define-color fb_fg_selected {{ButtonSelectedForegroundColor}};
@define-color fb_bg_selected {{ButtonSelectedBackgroundColor}};

.icon_button,
.icon_button * {
  border-radius: {{$normalCornerRadius}};
  border-width: 1px;
  border-style: solid;
  font-size: {{$mediumFont}};
  color: @fb_fg_normal;
  background-color: @fb_bg_normal;
  border-color: @fb_border_normal;
}

.icon_button:hover,
.icon_button:hover * {
  color: @fb_fg_hover;
  background-color: @fb_bg_hover;
}

.icon_button:active,
.icon_button:active * {
  color: @fb_fg_pressed;
  background-color: @fb_bg_pressed;
}

.icon_button:{{$disabled}},
.icon_button:{{$disabled}} * {
  border-color: {{ButtonDisabledBorderColor}};
}

.toggleButtonSelected {
  background-color: @fb_bg_selected;
  color: @fb_fg_selected;
}

.toggleButtonSelected:hover {
  background-color: @fb_bg_hover;
  color: @fb_fg_hover;
}

.toggleButtonSelected:active {
  background-color: @fb_bg_pressed;
  color: @fb_fg_pressed;
}";
        private ThemedImageLabelButton button;

        public AwgAreaSelectView(AwgAreaSelectViewModel viewModel)
        {
            // DoWidgets must run first, because both Theme and Bindings dereference the button
            // field it assigns.
            this.viewModel = viewModel;

            DoWidgets();

            Theme();

            Bindings();

            this.viewModel.Invalidate();
        }

        private void DoWidgets()
        {
            // The button fills the grid's single cell at 0,0, and Hexpand lets it take whatever
            // width the grid is given.
            button = new ThemedImageLabelButton(labelResourceKey,
                                           imageResourceKey,
                                           PositionType.Right,
                                           false,
                                           imageWidth,
                                           imageHeight,
                                           Align.Center,
                                           Align.Center,
                                           5,
                                           5,
                                           "mediumFont")
                       {
                           Rounded = true,
                           HeightRequest = 22,
                           Hexpand = true
                       };
            disposables.Add(button);

            Attach(button,
                      0,
                      0,
                      1,
                      1);

            // The matching unsubscribe is registered in disposables, so the handler is detached
            // when the view is disposed.
            button.LabelCollapseChanged += OnLabelCollapseChanged;
            disposables.Add(Disposable.Create(() => button.LabelCollapseChanged -= OnLabelCollapseChanged));
        }

        private void OnLabelCollapseChanged(bool collapse)
        {
            // For example, a collapse value of true requests 40 pixels of width and false requests
            // 110.
            base.WidthRequest = collapse ? this.collapsedWidth : this.expandedWidth;
        }

        private void Theme()
        {
            // Maps $disabled to "insensitive" for the GtkVersion 3.18 entry and to "disabled" for
            // the default entry. This lets the :{{$disabled}} selectors use the state name that
            // the running GTK recognises.
            var variableSubstitutionEngine = new VariableSubstitutionEngine();

            variableSubstitutionEngine.Define("disabled",
                                               new List<VariableMapping>
                                               {
                                                   new VariableMapping(new GtkVersion(3,
                                                                                      18),
                                                                       "insensitive"),
                                                   new VariableMapping(default,
                                                                       "disabled")
                                               });

            // The provider is disposed with the view. The icon_button class is given only to the
            // button, so the rules reach it and, through the * selectors, its children.
            var themeApplicationStrategy = new ThemeCssProvider(css,
                                                     variableSubstitutionEngine);
            disposables.Add(themeApplicationStrategy);
            themeApplicationStrategy.ThemeWidget(button,
                                                 "icon_button",
                                                 false);
        }

        private void Bindings()
        {
            // A click executes SelectAreaSelectMode, but the selected look is set only by the
            // second binding. That binding calls OnAreaSelectModeSelectedChanged whenever
            // AreaSelectModeSelected changes, so the style follows the view model rather than the
            // click.
            disposables.Add(button.AttachObserver(viewModel.SelectAreaSelectMode));

            disposables.Add(button.AttachMethodUp<bool>(viewModel,
                                        () => viewModel.AreaSelectModeSelected,
                                        OnAreaSelectModeSelectedChanged));
        }

        private void ToggleImageLabelButton(ThemedImageLabelButton button, bool switcher)
        {
            // IsSelected and the style class are kept in step: true adds toggleButtonSelected and
            // false removes it. Setting the same state twice leaves the style unchanged, since GTK
            // ignores duplicate adds and removals of missing classes.
            button.IsSelected = switcher;
            if (switcher)
            {
                button.StyleContext.AddClass("toggleButtonSelected");
            }
            else
            {
                button.StyleContext.RemoveClass("toggleButtonSelected");
            }
        }

        protected override void Dispose(bool disposing)
        {
            // The disposables are released only on explicit disposal, while the Gtk base disposal
            // runs in both cases.
            if (disposing)
            {
                disposables.Dispose();
            }

            base.Dispose(disposing);
        }

        private void OnAreaSelectModeSelectedChanged(bool selected)
        {
            ToggleImageLabelButton(button, selected);
        }
    }
}
