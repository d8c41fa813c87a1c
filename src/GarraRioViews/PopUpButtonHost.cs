/*
 * Event box holding a single 16×16 themed image button, whose click is relayed to anyone
 * subscribed to Activated. Both constructors run BuildLayout. It creates the button, wires its
 * click handler and applies the fc_titlebar style, in that order.
 */
using System;
using System.Reactive.Disposables;
using Velbebex.MVVM.Resources;
using Gtk;
using Action = System.Action;
using GarraRio.GTK.Controls.Themed;
using Gdk;

namespace GarraRioViews
{
    sealed class PopUpButtonHost : EventBox
    {
        #region Fields

        ThemedImageButton _closeButton;
        readonly CompositeDisposable disposable_ = new CompositeDisposable();

        #endregion Fields

        #region Events

        /// <summary>
        /// Custom accessors store subscribers in the _closeAction delegate field.
        /// </summary>
        public event Action Activated
        {
            add => _closeAction += value;
            remove => _closeAction -= value;
        }

        #endregion Events

        #region Constructors

        public PopUpButtonHost() : base() { BuildLayout(); }
        /// <summary>
        /// Used when GTK# wraps an existing native widget handle.
        /// </summary>
        public PopUpButtonHost(IntPtr raw) : base(raw) { BuildLayout(); }

        public void BuildLayout()
        {
            // Components come first because InitializeEventHandling subscribes to _closeButton,
            // which stays null until InitializeComponents runs.
            InitializeComponents();
            InitializeEventHandling();
            // No macro engine is passed; the stylesheet uses only plain {{...}} names and no
            // {{$...}} macros.
            var themer = new ThemeCssProvider(CssStyle, null);
            themer.ThemeWidget(this, "fc_titlebar");
            disposable_.Add(themer);
        }

        #endregion Constructors

        void InitializeComponents()
        {
            var hBox = new HBox();
            disposable_.Add(hBox);

            _closeButton = new ThemedImageButton("IconsImages.pop_up_alpha_16x16", isInverted: true, 16, 16, Align.Center, Align.Center)
            {
                Relief = ReliefStyle.None,
                WidthRequest = 16,
                HeightRequest = 16,
                Halign = Align.Center,
                Valign = Align.Center
            };
            disposable_.Add(_closeButton);

            hBox.PackStart(_closeButton, false, false, 0);

            Child = hBox;
        }

        #region Event handling

        void InitializeEventHandling()
        {
            _closeButton.Clicked += _closeButton_Clicked;
        }

        void UninitializeEventHandling()
        {
            _closeButton.Clicked -= _closeButton_Clicked;
        }

        void _closeButton_Clicked(object sender, EventArgs e)
        {
            // With no subscribers, the click is ignored.
            if(_closeAction != null)
                _closeAction();
        }

        #endregion Event handling

        #region Dispose

        #region Overrides

        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                disposable_.Dispose();
                UninitializeEventHandling();
            }

            base.Dispose(disposing);
        }

        #endregion Overrides

        #endregion Dispose

        #region Styling

        const string CssStyle =
@"
.fc_titlebar {
  background-color: {{MultiStateNormalForegroundColor}};
  color: {{DialogBorderColor}};
}";

        #endregion Styling

        #region Private Data

        Action _closeAction;

        #endregion Private Data
    }
}
