/*
 * Builds the reference-waveform management panel as a vertical stack: a localized title, a
 * four-column grid of waveform choices, a row of Save and Remove buttons bound to the view model's
 * commands, and a properties view located from its view-model type. IsManageEnabled toggles the
 * button row's sensitivity and the choice grid's visibility. Child widgets, localizations and
 * bindings go into a CompositeDisposable that is released on Dispose. The shared ThemedCssProvider
 * is instead handed to the view model through ShouldDispose.
 */
using System.Linq.Expressions;
using System.Reactive.Disposables;
using GarraRio.GTK.Controls;
using GarraRio.GTK.Helpers.Definitions;
using GarraRio.GTK.Helpers.Theme;
using GarraRioViews;
using Gtk;
using Velbebex.MVVM.GTK;
using Velbebex.MVVM.IoC;
using Velbebex.MVVM.ViewLocation;
using Velbebex.ViewModels.ReferenceWaveforms;

namespace GarraRio.GTK.ReferenceWaveforms
{
    public class ReferenceWaveformManageSectionView : Gtk.VBox
    {
        /// <summary>
        /// Width of both the Save and Remove buttons. With their left margins of 9 and 6, the row
        /// takes 9+93+6+93 = 201 pixels of the 210-pixel panel.
        /// </summary>
        public const int LargeButtonWidth = 93;
        public const int ColumnCount = 4;

        private readonly ReferenceWaveformManageSectionViewModel _viewModel;
        /// <summary>
        /// Resolved from the default IoC container when the view is constructed. Here it is used
        /// only to build the properties view.
        /// </summary>
        private readonly IViewLocator _viewLocator = VelbebexIoC.Default.Resolve<IViewLocator>(VelbebexIoC.DefaultInstanceName);

        private Gtk.HBox _buttonsLayout;
        private Gtk.Label _titleLabel;
        private SynchronizedChoiceWrappingMultiStateControl _referenceWaveformControl;
        private readonly ThemedCssProvider _themedCssProvider;
        private readonly CompositeDisposable _compositeDisposable;
        private FixedButton _removeButton;
        private FixedButton _saveButton;

        public ReferenceWaveformManageSectionView(ReferenceWaveformManageSectionViewModel viewModel)
        {
            _viewModel = viewModel;
            _themedCssProvider = new ThemedCssProvider();
            // This provider's disposal is registered with the view model rather than with
            // _compositeDisposable.
            _viewModel.ShouldDispose(_themedCssProvider);
            _compositeDisposable = new System.Reactive.Disposables.CompositeDisposable();
            AddComponents();
            // Must follow AddComponents, because it binds to _saveButton, _removeButton and
            // _buttonsLayout, which are created there.
            SetBindings();
            _viewModel.Invalidate();
        }

        private void AddComponents()
        {
            // Runs first because AddReferenceWaveformsControl reads the WidthRequest set here. The
            // later calls add children to the VBox from top to bottom, and styling comes last,
            // once every styled widget exists.
            SetOwnProperties();
            AddTitleLabel();
            AddReferenceWaveformsControl();
            AddButtonsLayout();
            AddPropertiesView();
            ApplyStyleSheet();
        }

        private void AddPropertiesView()
        {
            // The view is chosen by the runtime type of the properties view model. If the locator
            // returns nothing usable as a Gtk.Widget, the panel is shown without a properties
            // section.
            Gtk.Widget propertiesWidget = _viewLocator.CreateView(_viewModel.ReferenceWaveformPropertiesVm.GetType(), _viewModel.ReferenceWaveformPropertiesVm) as Gtk.Widget;
            if (propertiesWidget == null)
            {
                return;
            }
            _compositeDisposable.Add(propertiesWidget);
            Add(propertiesWidget);
        }

        private void SetBindings()
        {
            _compositeDisposable.Add(_saveButton.AttachObserver(_viewModel.SaveCommand));
            _compositeDisposable.Add(_removeButton.AttachObserver(_viewModel.RemoveCommand));
            _compositeDisposable.Add(_buttonsLayout.AttachMethodUp(_viewModel, () => (object)_viewModel.IsManageEnabled, new System.Action<bool>(OnIsManageEnabledChanged)));
        }

        private void OnIsManageEnabledChanged(bool isManageEnabled)
        {
            // Setting Sensitive to false greys out both buttons and blocks their input. The choice
            // grid is hidden rather than disabled, and showing it uses ShowAll so its children
            // reappear too.
            _buttonsLayout.Sensitive = isManageEnabled;
            if (isManageEnabled)
            {
                _referenceWaveformControl.ShowAll();
                return;
            }

            _referenceWaveformControl.Hide();
        }

        private void SetOwnProperties()
        {
            Homogeneous = false;
            WidthRequest = 210;
            Valign = Align.Start;
        }

        private void AddTitleLabel()
        {
            _titleLabel = new Gtk.Label
            {
                Halign = Align.Start,
                MarginLeft = 9,
                MarginTop = 15,
                HeightRequest = 15
            };
            _compositeDisposable.Add(_titleLabel);
            _compositeDisposable.Add(_titleLabel.Localize("ReferenceWaveforms.Manage", false));
            Add(_titleLabel);
        }

        private void AddReferenceWaveformsControl()
        {
            // The four columns share the panel width minus 20 pixels, using integer division: (210
            // - 20) / 4 = 47 pixels per choice button, each 22 pixels high.
            var buttonWidth = (WidthRequest - 20) / ColumnCount;
            _referenceWaveformControl = new SynchronizedChoiceWrappingMultiStateControl(buttonWidth,
                                               22,
                                               ColumnCount,
                                               _viewModel.ReferenceWaveformChoices) {MarginLeft = 9, MarginTop = 3};
            _compositeDisposable.Add(_referenceWaveformControl);
            Add(_referenceWaveformControl);
        }

        private void AddButtonsLayout()
        {
            // Non-homogeneous and start-aligned, so the buttons keep their requested 93-pixel
            // width instead of being spread across the row.
            _buttonsLayout = new Gtk.HBox(homogeneous: false, spacing: 0){MarginTop = 5, Halign = Align.Start, MarginRight = 9};
            _compositeDisposable.Add(_buttonsLayout);
            Add(_buttonsLayout);
            
            _saveButton = new FixedButton(keepWidth: true, keepHeight: true)
            {
                MarginLeft = 9,
                HeightRequest = 22,
                WidthRequest = LargeButtonWidth
            };
            _compositeDisposable.Add(_saveButton);
            _compositeDisposable.Add(_saveButton.Localize("ReferenceWaveforms.Save"));
            _buttonsLayout.Add(_saveButton);

            _removeButton = new FixedButton(keepWidth: true, keepHeight: true)
            {
                MarginLeft = 6,
                HeightRequest = 22,
                WidthRequest = LargeButtonWidth
            };
            _compositeDisposable.Add(_removeButton);
            _compositeDisposable.Add(_removeButton.Localize("ReferenceWaveforms.Remove"));
            _buttonsLayout.Add(_removeButton);
        }

        private void ApplyStyleSheet()
        {
            // The title is themed through the shared provider. The buttons get the rw_button class
            // from a separate sheet built by ReferenceWaveformCss.
            _themedCssProvider.ThemeWidget(_titleLabel);
            
            var themedStyles = new ReferenceWaveformCss();
            ThemeCssProvider variableSubstitutionEngine = themedStyles.CreateThemeSheet();
            // The view owns this sheet, so it is added to _compositeDisposable, unlike the shared
            // provider.
            _compositeDisposable.Add(variableSubstitutionEngine);
            variableSubstitutionEngine.ThemeWidget(_saveButton, themedStyles.rw_button, false);
            variableSubstitutionEngine.ThemeWidget(_removeButton, themedStyles.rw_button, false);
        }

        protected override void Dispose(bool disposing)
        {
            // Children and bindings are released only on an explicit dispose; the base VBox is
            // disposed in both cases.
            if (disposing)
            {
                _compositeDisposable.Dispose();
            }

            base.Dispose(disposing);
        }
    }
}
