/*
 * Shows a lightbox notice about usage statistics with a single Continue button that runs the view
 * model's CloseCommand. The constructor builds the view only when it receives a
 * UsageStatisticsNotificationViewModel; otherwise it returns with nothing built or subscribed. It
 * subscribes to Shown before calling Show, so the first show sets the view model's DialogOpen
 * flag. The preferred-size overrides pin the requested size at 350 by 200 pixels. Dispose releases
 * the collected widgets and bindings and detaches the Shown handler.
 */
using System;
using System.Reactive.Disposables;
using Gtk;
using Velbebex.Interfaces.UI;
using Velbebex.MVVM;
using Velbebex.MVVM.Base;
using Velbebex.MVVM.GTK;
using Velbebex.MVVM.Resources;
using Velbebex.ViewModels.Dialogs;
using GarraRio.GTK.Controls;
using GarraRio.GTK.DialogService;
using GarraRio.GTK.Helpers.Theme;
using GarraRioViews;
using VBox = Gtk.VBox;

namespace GarraRio.GTK.Dialogs
{
    /// <summary>
    /// The UsageStatisticsNotificationView View providing the Gui for <see cref="UsageStatisticsNotificationViewModel"/>
    /// </summary>
    public class UsageStatisticsNotificationView : LightBoxView
    {
        #region Fields
        private readonly UsageStatisticsNotificationViewModel _viewModel;
        private FixedButton _continueButton;
        private readonly CompositeDisposable _disposables = new CompositeDisposable();
        /// <summary>
        /// Makes DialogOpened act only on the first Shown event; later shows leave DialogOpen
        /// untouched.
        /// </summary>
        private bool _firstShow = true;
        #endregion

        /// <summary>
        /// Initializes a new instance of the <see cref="T:GarraRio.GTK.Dialogs.UsageStatisticsNotificationView"/> class.
        /// </summary>
        /// <param name="vm">ViewModelBase.</param>
        public UsageStatisticsNotificationView(ViewModelBase vm) : base(vm as ILightboxViewModel)
        {
            // The base constructor was given vm as ILightboxViewModel, which is null when vm does
            // not implement that interface.
            _viewModel = vm as UsageStatisticsNotificationViewModel;
            if (_viewModel == null)
            {
                // Leaves the lightbox empty: no widgets are built, no Shown handler is attached,
                // and _continueButton stays null.
                return;
            }
            // Subscribed before Show so that the handler receives the first Shown event.
            Shown += DialogOpened;
            Show();
            CreateView();
            (_viewModel as ViewModelBase)?.Invalidate();
            Hexpand = true;
        }

        private void DialogOpened(object sender, EventArgs ev)
        {
            if (!_firstShow)
            {
                return;
            }
            _firstShow = false;
            _viewModel.DialogOpen = true;
        }

        private void ContinueClicked(object sender, EventArgs ev)
        {
            _viewModel.CloseCommand.Execute(null);
        }
        #region Private Methods

        /// <summary>
        /// Creatting the GTK based UI forming the UsageStatisticsNotificationView.
        /// </summary>
        private void CreateView()
        {
            ResizeMode = ResizeMode.Immediate;
            Valign = Align.Start;
            var outerContainer = new VBox()
            {
                Name = "OuterContainer",
                Valign = Align.Start,
                Vexpand = true,
                Halign = Align.Fill,
                Hexpand = true,
                Margin = 20
            };

            // Packed without expand or fill, so the container takes only its requested space at
            // the top of Content.
            Content.PackStart(outerContainer, false, false, 0);

            var label = new Label()
            {
                Halign = Align.Start,
                Valign = Align.Start,
                Vexpand = true,
                Wrap = true
            };

            _disposables.Add(label.Localize("CommonTerms.UsageStatisticsNotificationContent", false));
            outerContainer.PackStart(label, false, false, 5);

            // Created with empty text, which the Localize call below replaces with the Continue
            // resource.
            _continueButton = new FixedButton("", true, true)
            {
                Halign = Align.Center,
                HeightRequest = 40,
                WidthRequest = 100
            };
            _disposables.Add(_continueButton);
            _continueButton.Clicked += ContinueClicked;
            _continueButton.Localize("CommonTerms.Continue")
                .DisposeWith(_disposables);
            outerContainer.PackStart(_continueButton, false, false, 5);

            // The provider is built with an empty style string and a substitution engine, and is
            // used to apply the velbebex_medium_font_size class to the label.
            var engine = new VariableSubstitutionEngine();
            var themeProvider = new ThemeCssProvider("", engine);
            _disposables.Add(themeProvider);

            themeProvider.ThemeWidget(label, new[] { "velbebex_medium_font_size" });

            //Title
            _disposables.Add(Title.Localize("CommonTerms.UsageStatisticsNotificationHeader", false));
            // Matches the 350 by 200 values that the preferred-size overrides below return.
            SetSizeRequest(350, 200);
            ShowAll();
        }

        #endregion Private Methods
        #region Overrides
        /// <summary>
        /// Called when [get preferred height].
        /// </summary>
        /// <param name="minimum_height">The minimum height.</param>
        /// <param name="natural_height">The natural height.</param>
        protected override void OnGetPreferredHeight(out int minimum_height, out int natural_height)
        {
            // Both minimum and natural height are 200, so the requested height does not depend on
            // the label's text.
            minimum_height = 200;
            natural_height = 200;
        }
        /// <summary>
        /// Called when [get preferred height for width].
        /// </summary>
        /// <param name="width">The width.</param>
        /// <param name="minimum_height">The minimum height.</param>
        /// <param name="natural_height">The natural height.</param>
        protected override void OnGetPreferredHeightForWidth(int width, out int minimum_height, out int natural_height)
        {
            // Returns the same 200 regardless of the width offered, so wrapping the label does not
            // change the height request.
            minimum_height = 200;
            natural_height = 200;
        }

        protected override void OnGetPreferredWidth(out int minimum_width, out int natural_width)
        {
            // The width is fixed at 350 in both width queries.
            minimum_width = 350;
            natural_width = 350;
        }

        protected override void OnGetPreferredWidthForHeight(int height, out int minimum_width, out int natural_width)
        {
            minimum_width = 350;
            natural_width = 350;
        }

        #region Destructors
        #region Dispose

        /// <summary>
        /// Releases unmanaged and - optionally - managed resources.
        /// </summary>
        /// <param name="disposing"><c>true</c> to release both managed and unmanaged resources; <c>false</c> to release only unmanaged resources.</param>
        protected override void Dispose(bool disposing)
        {
            // The base lightbox is disposed first, then the collected widgets and bindings, and
            // then the Shown handler is detached.
            base.Dispose(disposing);
            if (disposing)
            {
                _disposables.Dispose();
                Shown -= DialogOpened;
            }
        }
        #endregion

        #endregion

        #endregion Overrides
    }

}
