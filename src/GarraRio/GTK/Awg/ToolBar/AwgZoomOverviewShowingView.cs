/*
 * Provides a toolbar toggle button for the zoom overview. Clicks go to the view model's
 * ToggleZoomOverviewShowing. The ZoomOverviewShowing state flows back into the button's IsSelected
 * flag and the toggleButtonSelected style class. The look comes from a CSS template whose
 * disabled-state selector is chosen by a variable substitution engine. The grid's width request
 * follows the button's label-collapse events. The constructor runs InitComponents,
 * ConfigureStyling and ConfigureBindings in that order, because the last two use the button made
 * by the first, and then invalidates the view model.
 */
using System.Collections.Generic;
using System.Reactive.Disposables;
using Gtk;
using Velbebex.ViewModels.Awg.Toolbar;
using GarraRio.GTK.Controls.Themed;
using GarraRio.GTK.Helpers.Theme;
using GarraRioViews;
using Velbebex.MVVM.GTK;

namespace GarraRio.GTK.Awg.ToolBar
{
    public class AwgZoomOverviewShowingView : Grid
    {
        private readonly AwgZoomOverviewShowingViewModel vm;
        /// <summary>
        /// Holds the button, the CSS provider, the handler cleanup and both bindings, so that
        /// Dispose releases them all.
        /// </summary>
        private readonly CompositeDisposable d = new();
        /// <summary>
        /// Set in InitComponents. The later setup steps and the cleanup method rely on it being
        /// non-null.
        /// </summary>
        private ThemedImageLabelButton? themedImageLabelButton;
        private readonly string IconsKey = "SigGen.Awg.Zoom";
        private readonly string resourceString = "IconsImages.Awg_Zoom_104x64";
        /// <summary>
        /// The image is drawn at 24 by 24, and 16 is passed as the label width.
        /// </summary>
        private readonly int imageWidthHeight = 24;
        private readonly int labelWidth = 16;
        private readonly int expandedWidth = 40;
        private readonly int collapsedWidth = 80;

        /// <summary>
        /// The {{$disabled}} placeholder is the variable defined in ConfigureStyling. When the
        /// button has the toggleButtonSelected class, the selected colours apply, but hover and
        /// press still switch to the hover and pressed colours so the button keeps giving feedback.
        /// </summary>
        private readonly string StyleSheetTemplate = """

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
                                                     }
                                                     """;

        public AwgZoomOverviewShowingView(AwgZoomOverviewShowingViewModel vm)
        {
            this.vm = vm;
            InitComponents();
            ConfigureStyling();
            ConfigureBindings();
            vm.Invalidate();
        }

        private void InitComponents()
        {
            themedImageLabelButton = new ThemedImageLabelButton(IconsKey, resourceString, PositionType.Right, false,
                imageWidthHeight, labelWidth, Align.Center, Align.Center, 5, 5, "mediumFont")
            {
                Rounded = true,
                HeightRequest = 22,
                Hexpand = true
            };
            // Added to d right after creation, so it is disposed with the view.
            d.Add(themedImageLabelButton);

            themedImageLabelButton.LabelCollapseChanged += OnLabelCollapsedChanged;
            // Wraps the handler removal as a disposable, so disposing d also unhooks
            // OnLabelCollapsedChanged.
            d.Add(Disposable.Create(CleanupComponents));
            Attach(themedImageLabelButton, 0, 0, 1, 1);
        }

        private void OnLabelCollapsedChanged(bool value)
        {
            // A true value sets a 40 px width request, and false sets 80 px.
            WidthRequest = value ? expandedWidth : collapsedWidth;
        }

        private void ConfigureStyling()
        {
            // Offers the pseudo-class name "insensitive" tied to GTK 3.18 and "disabled" with no
            // version, which matches GTK's renaming of that state selector. The engine picks the
            // one that applies.
            var percentageVariableMappings = new List<VariableMapping>()
            {
                new VariableMapping(new GtkVersion(3, 18), "insensitive"),
                new VariableMapping(null, "disabled")
            };

            var styleEngine = new VariableSubstitutionEngine();
            styleEngine.Define(variable: "disabled",
                maps: percentageVariableMappings);

            var provider = new ThemeCssProvider(StyleSheetTemplate, styleEngine);
            d.Add(provider);
            // Applies the template to the button under the icon_button class that the CSS
            // selectors target.
            provider.ThemeWidget(themedImageLabelButton!, "icon_button", false);
        }

        private void ConfigureBindings()
        {
            // Sends each button press to the view model's toggle.
            d.Add(themedImageLabelButton!.AttachObserver(vm.ToggleZoomOverviewShowing));
            // Runs for each ZoomOverviewShowing value. It sets IsSelected and adds the selected
            // class, or removes it when the value is false. The early return keeps the class once
            // it has been added.
            d.Add(themedImageLabelButton!.AttachMethodUp<bool>(vm, () => vm.ZoomOverviewShowing, b =>
            {
                themedImageLabelButton.IsSelected = b;
                if (b)
                {
                    themedImageLabelButton.StyleContext.AddClass("toggleButtonSelected");
                    return;
                }

                themedImageLabelButton.StyleContext.RemoveClass("toggleButtonSelected");
            }));
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                d.Dispose();
            }

            base.Dispose(disposing);
        }

        private void CleanupComponents()
        {
            // Called through the disposable registered in InitComponents, so the button is already
            // set.
            themedImageLabelButton!.LabelCollapseChanged -= OnLabelCollapsedChanged;
        }
    }
}
