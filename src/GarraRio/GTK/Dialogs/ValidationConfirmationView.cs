/*
 * Shows a validation confirmation dialog: a warning icon, the view model's message, a scrollable
 * list of sub-error views and a fixed continue prompt, with Yes and No buttons. The constructor
 * builds the controls and fills the list from InnerErrors, then wires localisation and handlers,
 * which need those controls to exist. Sub-error views are created through the view locator and
 * tracked in a dictionary keyed by their view model, and the CollectionChanged event on
 * InnerErrors keeps that dictionary in step. Clicking Yes or No runs the matching command and
 * disposes the dialog, while any other response runs Cancel unless a button already answered.
 * Disposal releases two composites: one for handlers and controls, one for the sub-error views.
 */
using Gtk;
using Velbebex.MVVM.IoC;
using Velbebex.MVVM.Resources;
using System;
using System.Collections.Generic;
using System.Collections.Specialized;
using Velbebex.Helpers.Messaging;
using Velbebex.MVVM.Base;
using Velbebex.MVVM.GTK;
using Velbebex.MVVM.ViewLocation;
using GarraRio.GTK.Controls;
using GarraRio.GTK.Controls.Themed;
using GarraRio.GTK.Helpers.Theme;
using System.Linq;
using System.Linq.Expressions;
using System.Reactive.Disposables;
using Velbebex.ViewModels.Dialogs;
using Velbebex.Common.Types.Messaging;
using GarraRio.GTK.DialogService;

namespace GarraRio.GTK.Dialogs
{
    /// <summary>
    /// The GTK view for <see cref="ValidationConfirmationViewModel"/>.
    /// </summary>
    public class ValidationConfirmationView : DialogView
    {
        /// <summary>
        /// Cap, in pixels, on the height request of the sub-error area, applied in
        /// OnInnerErrorsSizeAllocated.
        /// </summary>
        private const int MaxScrollableViewHeight = 200;

        private static readonly Localizer Localizer = VelbebexIoC.Default.Resolve<Localizer>(VelbebexIoC.DefaultInstanceName);

        private readonly IViewLocator viewLocator = VelbebexIoC.Default.Resolve<IViewLocator>(VelbebexIoC.DefaultInstanceName);

        /// <summary>
        /// Maps each sub-error view model to the view created for it, so duplicates are skipped and
        /// removals find the right widget.
        /// </summary>
        private readonly Dictionary<ValidationConfirmationSubErrorViewModel, ValidationConfirmationSubErrorView>
            subErrors = new Dictionary<ValidationConfirmationSubErrorViewModel, ValidationConfirmationSubErrorView>();

        // Self disposing, for methods that need to be called before 'disposing' and should not wait for the Finalizer.
        private readonly CompositeDisposable disposable = new CompositeDisposable();

        // Dispose bubbling, for methods need the containers disposed (e.g when removing from one view to another)
        private readonly CompositeDisposable innerDisposable = new CompositeDisposable();

        private readonly ValidationConfirmationViewModel viewModel;

        private Image icon;
        private Label label;
        private VBox innerErrorsBox;
        private Label footerLabel;
        private FixedButton yesButton;
        private FixedButton noButton;
        private ThemedSlider throttledSlider;

        /// <summary>
        /// Set by the Yes and No handlers and by the first OnResponse, so Cancel runs at most once
        /// and never after Yes or No.
        /// </summary>
        private bool alreadyResponded;

        /// <summary>
        /// Initializes a new instance of the <see cref="ValidationConfirmationView" /> class.
        /// </summary>
        /// <param name="vm">The instance of <see cref="ValidationConfirmationViewModel"/>.</param>
        /// <param name="parent">The window parent.</param>
        public ValidationConfirmationView(ValidationConfirmationViewModel vm, Window parent)
        {
            viewModel = vm;
            TransientFor = parent;
            Title = Localizer.GetString("CommonTerms.ConfirmationHeading");

            // Controls must exist before SetupKeyControls, which localises them and attaches
            // handlers to them.
            CreateControls();
            SetupKeyControls();
        }

        /// <summary>
        /// Creates the controls.
        /// </summary>
        private void CreateControls()
        {
            WidthRequest = 400;

            // Header section, icon, label
            var headerBox = new HBox
            {
                Homogeneous = false,
                Valign = Align.Center
            };

            // Buttons container
            var buttonsBox = new HBox
            {
                Halign = Align.Center,
                Valign = Align.Center
            };

            var messageLabelBox = new VBox
            {
                Homogeneous = false,
                Valign = Align.Center
            };

            label = new Label
            {
                Halign = Align.Start,
                Valign = Align.Center,
                Justify = Justification.Left,
                LineWrapMode = Pango.WrapMode.Word,
                LineWrap = true,
                MaxWidthChars = 50,
                MarginBottom = 10,
                Selectable = true
            };

            icon = new Image();

            // Buttons
            noButton = new FixedButton(true, true)
            {
                WidthRequest = 80,
                HeightRequest = 30,
                MarginLeft = 5
            };

            yesButton = new FixedButton(true, true)
            {
                WidthRequest = 80,
                HeightRequest = 30,
                MarginRight = 5
            };

            headerBox.PackStart(icon, false, false, 5);
            headerBox.PackEnd(messageLabelBox, true, true, 5);

            // Wraps innerErrorsBox; its height request follows the box's allocated height, clamped
            // in OnInnerErrorsSizeAllocated.
            throttledSlider = new ThemedSlider(true, false, false, null, null)
            {
                Halign = Align.Fill, // Alignment shouldn't be needed but fixes a bug where the interior box doesn't stretch horizontally
                Valign = Align.Fill, // Alignment shouldn't be needed but fixes a bug where the interior box doesn't stretch vertically
                Hexpand = false,
                Vexpand = true,
                MarginBottom = 5,
                MarginRight = 1,
                Fade = false
            };

            innerErrorsBox = new VBox(false, spacing: 10);
            // The handler is paired with a disposable that detaches it, so disposing the view
            // removes the subscription.
            innerErrorsBox.SizeAllocated += OnInnerErrorsSizeAllocated;
            disposable.Add(Disposable.Create(RemoveInnerErrorsSizeAllocated));

            footerLabel = new Label
            {
                Halign = Align.Start,
                Valign = Align.Center,
                Justify = Justification.Left,
                Xalign = 0,
                LineWrapMode = Pango.WrapMode.Word,
                LineWrap = true,
                MaxWidthChars = 50,
                MarginBottom = 5,
                Selectable = true
            };

            messageLabelBox.PackStart(label, false, false, 0);
            messageLabelBox.PackStart(throttledSlider, false, false, 0);
            messageLabelBox.PackStart(footerLabel, false, false, 0);

            disposable.Add(label);
            disposable.Add(throttledSlider);
            disposable.Add(footerLabel);
            disposable.Add(yesButton);
            disposable.Add(noButton);

            throttledSlider.Add(innerErrorsBox);

            buttonsBox.PackStart(yesButton, false, false, 5);
            buttonsBox.PackStart(noButton, false, false, 5);

            var mainBox = new VBox
            {
                Homogeneous = false,
                Valign = Align.End
            };
            mainBox.PackStart(headerBox, expand: true, fill: true, 5);
            mainBox.PackEnd(buttonsBox, false, false, 5);
            ContentArea.PackStart(mainBox, true, true, 5);

            Resizable = false;

            // Populate the inner errors
            SetupData();

            // Styles
            SetupStyles();

            ShowAll();
        }

        /// <summary>
        /// Sets up the styles.
        /// </summary>
        private void SetupStyles()
        {
            var styleProvider = new ThemedCssProvider();
            disposable.Add(styleProvider);
            styleProvider.ThemeWidget(this);
            styleProvider.ThemeWidget(label);
            styleProvider.ThemeWidget(footerLabel);
        }

        /// <summary>
        /// Populates the lists.
        /// </summary>
        private void SetupData()
        {
            // Adds views for the items already present. Later changes arrive through
            // OnCollectionChanged, which is subscribed afterwards in SetupKeyControls.
            foreach (var errorViewModel in viewModel.InnerErrors)
            {
                AddErrorViewModel(errorViewModel);
            }
        }

        /// <summary>
        /// Setups the localisation and notification.
        /// </summary>
        private void SetupKeyControls()
        {
            // The label text is recomputed from viewModel.Message through
            // LocaliseViewModelMessage.
            disposable.Add(
                label.Localize(() => label.Text, viewModel, new Expression<Func<object>>[] { () => viewModel.Message }, LocaliseViewModelMessage));

            disposable.Add(footerLabel.Localize("CommonTerms.Messaging_Continue", false));

            disposable.Add(yesButton.Localize("CommonTerms.Yes"));

            disposable.Add(noButton.Localize("CommonTerms.No"));

            disposable.Add(
                icon.Localize(ModalMessageLocalisations.ToImageResourceString(Velbebex.Common.Types.Messaging.MessageType.Alert), 40, 40));

            // Each subscription below has a matching unsubscribe wrapped in Disposable.Create, so
            // disposing the composite detaches them all.
            yesButton.Clicked += YesButtonClicked;
            noButton.Clicked += NoButtonClicked;
            viewModel.InnerErrors.CollectionChanged += OnCollectionChanged;

            disposable.Add(Disposable.Create(RemoveYesButtonClickedHandler));
            disposable.Add(Disposable.Create(RemoveNoButtonClickedHandler));
            disposable.Add(Disposable.Create(RemoveCollectionChangedHandler));
        }

        #region Functionality

        private string LocaliseViewModelMessage(object?[] _)
        {
            // If the message has no translation that is not blank, the raw message is shown;
            // either way the text gets a fixed literal prefix.
            var translation = Localizer.GetString(viewModel.Message);
            return "\\{}" + (string.IsNullOrWhiteSpace(translation) ? viewModel.Message : translation);
        }

        private void OnCollectionChanged(object? sender, NotifyCollectionChangedEventArgs e)
        {
            // Add and Remove act item by item and Reset clears everything; other actions change
            // nothing here.
            switch (e.Action)
            {
                case NotifyCollectionChangedAction.Add:
                    // OfType skips any entries that are not sub-error view models.
                    foreach (var errorViewModel in e.NewItems!.OfType<ValidationConfirmationSubErrorViewModel>())
                    {
                        AddErrorViewModel(errorViewModel);
                    }

                    break;

                case NotifyCollectionChangedAction.Remove:
                    foreach (var errorViewModel in e.OldItems!.OfType<ValidationConfirmationSubErrorViewModel>())
                    {
                        RemoveErrorViewModel(errorViewModel);
                    }

                    break;

                case NotifyCollectionChangedAction.Reset:
                    RemoveAllErrors();
                    break;
            }
        }

        private void AddErrorViewModel(ValidationConfirmationSubErrorViewModel errorViewModel)
        {
            // A view model already shown is ignored, so a duplicate add creates no second view.
            if (subErrors.TryGetValue(errorViewModel, out _))
            {
                return;
            }

            // If the locator returns null or a view of another type, nothing is added.
            if (viewLocator.CreateView(errorViewModel.GetType(), errorViewModel) is not ValidationConfirmationSubErrorView errorView)
            {
                return;
            }

            errorView.MarginLeft = 5;
            subErrors.Add(errorViewModel, errorView);
            innerErrorsBox.PackStart(errorView, expand: true, fill: true, 0);

            // The view belongs to innerDisposable until it is removed, so disposing the dialog
            // disposes any views still shown.
            innerDisposable.Add(errorView);
        }

        private void RemoveErrorViewModel(ValidationConfirmationSubErrorViewModel errorViewModel)
        {
            if (!subErrors.TryGetValue(errorViewModel, out var view))
            {
                return;
            }

            // The entry is taken out of the dictionary, the box and the inner composite before the
            // view is disposed.
            subErrors.Remove(errorViewModel);

            innerErrorsBox.Remove(view);

            innerDisposable.Remove(view);
            view.Dispose();
        }

        private void RemoveAllErrors()
        {
            // Children is read afresh on each pass, so removing the first child repeats until the
            // box is empty.
            while (innerErrorsBox.Children.Length != 0)
            {
                innerErrorsBox.Remove(innerErrorsBox.Children[0]);
            }

            subErrors.Clear();
            // CompositeDisposable.Clear disposes the views it held but leaves the composite usable
            // for later adds.
            innerDisposable.Clear();
        }

        #endregion

        #region Event Handlers

        private void NoButtonClicked(object? sender, EventArgs e)
        {
            // Setting the flag before disposing stops OnResponse, which disposal can trigger, from
            // also running Cancel.
            alreadyResponded = true;
            viewModel.No.Execute(null);
            Dispose(true);
        }

        private void YesButtonClicked(object? sender, EventArgs e)
        {
            // Same order as the No handler: flag first, then the command, then disposal.
            alreadyResponded = true;
            viewModel.Yes.Execute(null);
            Dispose(true);
        }

        private void OnInnerErrorsSizeAllocated(object? o, SizeAllocatedArgs args)
        {
            // Clamps the requested height to the range 1 to 200: an allocation of 350 gives 200,
            // 120 gives 120 and 0 gives 1, so the area never requests zero height.
            throttledSlider.HeightRequest = Math.Max(1, Math.Min(MaxScrollableViewHeight, args.Allocation.Height));
        }

        private void RemoveInnerErrorsSizeAllocated()
        {
            innerErrorsBox.SizeAllocated -= OnInnerErrorsSizeAllocated;
        }

        private void RemoveYesButtonClickedHandler()
        {
            yesButton.Clicked -= YesButtonClicked;
        }

        private void RemoveNoButtonClickedHandler()
        {
            noButton.Clicked -= NoButtonClicked;
        }

        private void RemoveCollectionChangedHandler()
        {
            viewModel.InnerErrors.CollectionChanged -= OnCollectionChanged;
        }

        #endregion

        /// <inheritdoc cref="Dialog.OnResponse(ResponseType)"/>
        protected override void OnResponse(ResponseType responseId)
        {
            // is trigged on dispose - so checking the flag like this prevents the loop.
            if (!alreadyResponded)
            {
                // Any response not caused by Yes or No, such as closing the window, counts as a
                // cancel and is handled only once.
                alreadyResponded = true;
                viewModel.Cancel.Execute(null);
            }

            base.OnResponse(responseId);
        }

        /// <inheritdoc />
        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                // Handlers are detached and controls released first; the inner composite then
                // disposes any remaining sub-error views before the base dialog is torn down.
                disposable.Dispose();
                innerDisposable.Dispose();
            }

            base.Dispose(disposing);
        }
    }
}
