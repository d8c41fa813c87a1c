/*
 * Shows one selectable source as a fixed-size button whose label tracks the view model's Name and
 * whose look follows IsSelected. The constructor sets the widget properties, then attaches the
 * bindings, then calls Invalidate on the view model. Selection is shown by attaching a CSS
 * provider and adding the toggleButtonSelected class, and it is undone by removing both. The
 * bindings and the provider live in one CompositeDisposable that Dispose releases; any selection
 * update that arrives after that is ignored.
 */
using System;
using System.Linq.Expressions;
using System.Reactive.Disposables;
using System.Runtime.CompilerServices;
using GarraRio.GTK.Controls;
using GarraRio.GTK.Helpers.Theme;
using GarraRioViews;
using Gdk;
using Gtk;
using Velbebex.Common.Types;
using Velbebex.MVVM.Base;
using Velbebex.MVVM.GTK;
using Velbebex.MVVM.GTK.Binding;
using Velbebex.ViewModels.Masks.OptionsPanel.Channel;
using Pango;
using EllipsizeMode = Pango.EllipsizeMode;

namespace GarraRio.GTK.Masks.OptionsPanel.Channel
{
    public class MaskCreatorSourceItemView : FixedTextButton
    {
        #region [ Public ctor ]

        public MaskCreatorSourceItemView(MaskCreatorSourceItemViewModel vm) : base(true, true)
        {
            m_maskCreatorSourceItemViewModel = vm;

            // The provider is created by a field initializer, so it already exists here. Adding it
            // to the composite means it is disposed with the view even if the item was never
            // selected and the provider was never attached.
            m_compositeDisposable.Add(m_themedObjectCssProvider);

            Init();
            InitBindings();

            // Invalidate comes after InitBindings, so any change notifications it raises reach
            // bindings that are already attached. That gives the button its first label and
            // selection style.
            m_maskCreatorSourceItemViewModel.Invalidate();
        }

        #endregion

        #region [ Inits ]

        private void Init()
        {
            HeightRequest = 22;
            WidthRequest = 45;
            // Together with the fixed 22 by 45 request, middle ellipsizing keeps the start and end
            // of a long name and puts an ellipsis between them.
            Ellipsize = EllipsizeMode.Middle;
        }

        private void InitBindings()
        {
            // UpdateSelectionStyle receives IsSelected through this binding. Each subscription
            // goes into the composite, so disposing the view detaches it.
            m_compositeDisposable.Add(
                m_maskCreatorSourceItemViewModel.AttachMethodUp(
                    () => m_maskCreatorSourceItemViewModel.IsSelected,
                    UpdateSelectionStyle));

            // The button's Label follows the view model's Name one way, from the view model to the
            // button.
            m_compositeDisposable.Add(
                this.AttachPropertyUp(
                    m_maskCreatorSourceItemViewModel,
                    () => Label,
                    () => m_maskCreatorSourceItemViewModel.Name));

            m_compositeDisposable.Add(
                this.AttachObserver(
                    m_maskCreatorSourceItemViewModel.Select));
        }

        #endregion

        #region [ Private methods ]

        private void UpdateSelectionStyle(bool isSelected)
        {
            // A notification that arrives after Dispose would otherwise touch the StyleContext of
            // a disposed widget; the flag set in Dispose turns such late calls into no-ops.
            if (ObjectDisposed)
            {
                return;
            }

            if (isSelected)
            {
                // The provider carries the .toggleButtonSelected rules and the class makes them
                // match this widget. Both are added together and removed together, so the selected
                // look exists only while IsSelected is true.
                StyleContext.AddProvider(m_themedObjectCssProvider,
                    STYLE_PROVIDER_PRIORITY_USER);

                StyleContext.AddClass(SELECTED_STYLE_CLASS);
            }
            else
            {
                StyleContext.RemoveClass(SELECTED_STYLE_CLASS);
                StyleContext.RemoveProvider(m_themedObjectCssProvider);
            }
        }

        protected override void OnSizeAllocated(Gdk.Rectangle allocation)
        {
            // The label limit is set to the allocated width before the base handler runs, so
            // ellipsizing follows the width the button actually gets rather than the 45-pixel
            // request.
            LabelMaxWidth = allocation.Width;

            base.OnSizeAllocated(allocation);
        }

        #endregion

        #region [ Dispose ]

        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                // Releasing the composite detaches the bindings and disposes the CSS provider. The
                // flag is set only on the managed path.
                m_compositeDisposable.Dispose();

                ObjectDisposed = true;
            }

            base.Dispose(disposing);
        }

        #endregion

        #region [ Private fields ]

        private readonly MaskCreatorSourceItemViewModel m_maskCreatorSourceItemViewModel;
        private bool ObjectDisposed { get; set; }
        private readonly CompositeDisposable m_compositeDisposable = new CompositeDisposable();

        private const string SELECTED_STYLE_CLASS = "toggleButtonSelected";

        /// <summary>
        /// 800 matches GTK's user priority level, which is above the application level of 600, so
        /// these rules win over the theme's own button styling.
        /// </summary>
        private const uint STYLE_PROVIDER_PRIORITY_USER = 800;

        /// <summary>
        /// The double-brace tokens are not valid CSS as written and are handed to ThemeCssProvider
        /// unchanged; only the .toggleButtonSelected class defined here is toggled by
        /// UpdateSelectionStyle.
        /// </summary>
        private const string ORIGINAL_TOGGLE_BUTTON_CSS_STYLE

            = @"
    @define-color cti_fg_selected {{ButtonSelectedForegroundColor}};
    @define-color cti_bg_selected {{ButtonSelectedBackgroundColor}};
    @define-color cti_border_selected {{ButtonNormalBorderColor}};

    @define-color cti_fg_hover {{ButtonHoverForegroundColor}};
    @define-color cti_bg_hover {{ButtonHoverBackgroundColor}};

    @define-color cti_fg_pressed {{ButtonPressedForegroundColor}};
    @define-color cti_bg_pressed {{ButtonPressedBackgroundColor}};

    .toggleButtonSelected {
      background-color: @cti_bg_selected;
      color: @cti_fg_selected;
      border-radius: {{$normalCornerRadius}};
      border: 1px solid @cti_border_selected;
    }

    .toggleButtonSelected:hover {
      background-color: @cti_bg_hover;
      color: @cti_fg_hover;
    }

    .toggleButtonSelected:active {
      background-color: @cti_bg_pressed;
      color: @cti_fg_pressed;
    }";

        // Single instance construction is completed here
        private readonly ThemeCssProvider m_themedObjectCssProvider
            = new ThemeCssProvider(ORIGINAL_TOGGLE_BUTTON_CSS_STYLE, null);

        #endregion
    }
}
