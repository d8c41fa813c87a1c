/*
 * Shows the setup wizard's warning text with a confirmation check box, both kept in step with the
 * view model. Clicking the box writes its state to IsChecked, and changes to Warning, IsChecked
 * and IsShowingWarning flow back through the attached handlers. Visibility is handled by removing
 * and re-packing the two widgets instead of hiding them. All subscriptions and widgets are
 * released with _subscribers.
 */
using System;
using System.Linq;
using System.Reactive.Disposables;
using Gtk;
using Pango;
using Velbebex.MVVM.Base;
using Velbebex.MVVM.GTK;
using Velbebex.ViewModels.SetupWizard.Warnings;
using GarraRio.GTK.Helpers;

namespace GarraRio.GTK.SetupWizard.Warnings
{
    public class SetupWizardWarningsView : VBox
    {
        private readonly CompositeDisposable _subscribers = new CompositeDisposable();

        private readonly SetupWizardWarningsViewModel _viewModel;
        private Label _warningMessage;
        private CheckButton _closureCheckBox;

        public SetupWizardWarningsView(SetupWizardWarningsViewModel viewModel)
        {
            _viewModel = viewModel;

            InitialiseComponents();
            InitialiseData();

            _viewModel.Invalidate();
        }

        void InitialiseComponents()
        {
            this.SetSizeRequest(600, 400);

            this.Margin = 10;

            // Uses word wrap with a small MaxWidthChars, so the wrapping follows the allocated
            // width rather than the text length.
            _warningMessage = new Label
            {
                LineWrap = true,
                LineWrapMode = Pango.WrapMode.Word,
                MaxWidthChars = 5,
                Xalign = 0
            };
            _subscribers.Add(_warningMessage);

            _closureCheckBox = new CheckButton();
            _subscribers.Add(_closureCheckBox);

            // Both widgets start packed, which is the shown state that SetVisibility checks for.
            PackStart(_warningMessage, false, true, 0);
            PackStart(_closureCheckBox, false, false, 10);
        }

        void InitialiseData()
        {
            _closureCheckBox.Clicked += OnConfirmClick;

            _subscribers.Add(Disposable.Create(UninitialiseData));

            _subscribers.Add(_viewModel.AttachMethodUp(vm => vm.Warning,
                SetWarning));
            _subscribers.Add(_closureCheckBox.Localize("SetupWizard.Confirmation"));
            _subscribers.Add(_viewModel.AttachMethodUp(vm => vm.IsChecked,
                SetCheckedStatus));
            _subscribers.Add(_viewModel.AttachMethodUp(vm => vm.IsShowingWarning,
                SetVisibility));
        }

        void SetVisibility(bool show)
        {
            // A snapshot of Children, used for the membership checks below.
            var children = Children.ToList();
            if (show)
            {
                // Already shown when both widgets are children; otherwise both are appended with
                // the same order and padding as at construction.
                if (children.Contains(_warningMessage) && children.Contains(_closureCheckBox)) return;
                this.PackStart(_warningMessage, false, true, 0);
                this.PackStart(_closureCheckBox, false, false, 10);
                return;
            }
            // Hiding removes both widgets only when both are present; _subscribers still holds
            // them for disposal.
            if (children.Contains(_warningMessage) && children.Contains(_closureCheckBox))
            {
                Remove(_warningMessage);
                Remove(_closureCheckBox);
                return;
            }
        }

        void OnConfirmClick(object o, EventArgs eventArgs)
        {
            // Copies the box state to the view model, which may echo it back through
            // SetCheckedStatus.
            _viewModel.IsChecked = _closureCheckBox.Active;
        }

        void UninitialiseData()
        {
            _closureCheckBox.Clicked -= OnConfirmClick;
        }

        void SetWarning(string warning)
        {
            this._warningMessage.Text = warning;
        }

        void SetCheckedStatus(bool o)
        {
            // Setting Active emits Clicked in GTK, so OnConfirmClick writes the same value back
            // into IsChecked.
            _closureCheckBox.Active = o;
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                _subscribers.Dispose();
            }
            base.Dispose(disposing);
        }
    }
}
