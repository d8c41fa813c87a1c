/*
 * Builds the popover content for picking a colour: a 10-column grid of preset swatches, a labelled
 * 8-column grid of channel swatches, and a large custom button that opens a colour-picker dialog.
 * The body keeps a local copy of the bound view-model Color property. That copy stops following
 * view-model changes once the body is hidden and is refreshed on each PrepareForShow, which also
 * marks the matching swatch. Picks are pushed into a ColorInputReactor, created on the first show,
 * and then closeAction runs; the owner passes its HidePopover there. Widgets, subscriptions and
 * the reactor are all kept in one CompositeDisposable.
 */
namespace GarraRioViews
{
    using global::Velbebex.Common.Controls;
    using global::Velbebex.Common.Interfaces;
    using global::Velbebex.Common.Types.Drawing;
    using global::Velbebex.MVVM.Base;
    using Gtk;
    using GarraRio.GTK.Controls;
    using System;
    using System.Collections.Generic;
    using System.Collections.ObjectModel;
    using System.Linq;
    using System.Linq.Expressions;
    using System.Reactive.Linq;
    using System.Reactive.Disposables;
    using global::Velbebex.MVVM.GTK;
    using global::Velbebex.MVVM.Interfaces;
    using global::Velbebex.MVVM.IoC;
    /// <summary>
    /// An EventBox wrapping a VBox, so the whole body can also take key presses.
    /// </summary>
    internal sealed class ColorSelectBody<TViewModel> : EventBox where TViewModel : ViewModelBase
    {
        protected readonly CompositeDisposable disposables;
        private SelectedColorButton customColorButton;
        protected readonly ISynchronizer synchronizer;
        protected readonly TViewModel viewModel;
        private readonly Expression<Func<TViewModel, Color>> valueExpression;
        private readonly System.Reflection.PropertyInfo valueProperty;
        /// <summary>
        /// Set when GTK hides the body and cleared by PrepareForShow; while set, view-model changes
        /// do not touch currentColor.
        /// </summary>
        private bool isHidden;
        private IColorReactor colorReactor;
        private Color currentColor;
        /// <summary>
        /// The colour captured at show time; ConfirmPendingColor writes it back.
        /// </summary>
        private Color colorOnShow;
        private readonly VBox bodyBox;
        private readonly List<SelectedColorButton> colorButtons;
        /// <summary>
        /// Invoked after every pick; the owning control passes its HidePopover here.
        /// </summary>
        private readonly System.Action closeAction;
        private readonly ObservableCollection<Color> presetColors;
        private readonly ObservableCollection<Color> channelColors;
        /// <summary>
        /// True when the current colour is in neither preset list; recomputed only by
        /// UpdateSelection without clearing.
        /// </summary>
        public bool useCustomColor;
        /// <summary>
        /// The order matters. currentColor is read before BuildLayout, so the new swatches can mark
        /// the matching one. BuildLayout creates customColorButton, which
        /// RegisterCustomButtonHandlers needs.
        /// </summary>
        public ColorSelectBody(TViewModel viewModel, Expression<Func<TViewModel, Color>> callback, System.Action action)
        {
            disposables = new CompositeDisposable();
            synchronizer = VelbebexIoC.Default.Resolve<ISynchronizer>(VelbebexIoC.DefaultInstanceName);
            bodyBox = new VBox
            {
                Name = "ColorSelectBodyHBox",
                Homogeneous = false
            };
            colorButtons = [];
            closeAction = action;
            this.viewModel = viewModel;
            valueExpression = callback;
            presetColors = new ObservableCollection<Color>(global::Velbebex.Services.Helpers.ColorsHelper.CreateColorButtons());
            channelColors = new ObservableCollection<Color>(global::Velbebex.Services.Helpers.ColorsHelper.CreateChannelColorButtons());
            valueExpression = callback;
            // Same extraction as the owning control: a plain member access, or one wrapped in a
            // conversion, that resolves to a property.
            if ((callback.Body as MemberExpression ?? (callback.Body as UnaryExpression)?.Operand as MemberExpression)?.Member is System.Reflection.PropertyInfo propertyInfo)
            {
                valueProperty = propertyInfo;
            }

            // Change notifications for the bound property refresh currentColor on the main
            // scheduler.
            disposables.Add(this.viewModel.WhenPropertyChanged.Where(name => name.Equals(valueProperty.Name)).ObserveOn(synchronizer.MainScheduler).Subscribe(name => UpdateCurrentColor()));
            isHidden = false;
            UpdateCurrentColor();
            BuildLayout();
            RegisterCustomButtonHandlers();
        }

        private void UpdateCurrentColor()
        {
            // While hidden, currentColor keeps the last value seen before hiding.
            if (isHidden)
            {
                return;
            }

            // A null property value, or no resolved property, yields Color.Empty.
            var color = Color.Empty;
            object value = valueProperty?.GetValue(viewModel);
            if (value != null)
            {
                color = (Color)value;
            }

            currentColor = color;
        }

        public ObservableCollection<Color> PresetColors => presetColors;

        public ObservableCollection<Color> ChannelColors => channelColors;

        protected override void OnHidden()
        {
            isHidden = true;
            base.OnHidden();
        }

        /// <summary>
        /// Sends the dialog's colour to the reactor, shows it on the custom button, then closes the
        /// popover.
        /// </summary>
        private void OnCustomColorPicked(Color color)
        {
            colorReactor?.Input.OnNext(color);
            customColorButton.SetColor(color);
            closeAction?.Invoke();
        }

        /// <summary>
        /// Each click creates a new dialog view model and adds it to disposables. The view model
        /// starts from the current colour and the custom button's colour, and it reports back
        /// through OnCustomColorPicked.
        /// </summary>
        private void OnCustomColorClicked(object sender, EventArgs e)
        {
            var parentWindow = Toplevel as Gtk.Window;
            var colorPickerDialogViewModel = new global::Velbebex.ViewModels.Dialogs.ColorPicker.ColorPickerViewModel(
                currentColor,
                customColorButton.GetColor(),
                OnCustomColorPicked);
            disposables.Add(colorPickerDialogViewModel);
            global::GarraRio.GTK.Dialogs.ColorSelectionDialogLauncher.Show(parentWindow, colorPickerDialogViewModel);
        }

        private void RegisterCustomButtonHandlers()
        {
            // The localized "Custom" caption subscription is released with the body.
            disposables.Add(customColorButton.Localize("CommonTerms.Custom"));

            // The click is wrapped in an observable, so disposing the subscription also detaches
            // the Clicked handler.
            var clickSubscription = Observable.FromEventPattern<EventHandler, EventArgs>(
                (handler) =>
                {
                    customColorButton.Clicked += handler;
                },
                (handler) =>
                {
                    customColorButton.Clicked -= handler;
                }).Subscribe(t => OnCustomColorClicked(t.Sender, t.EventArgs));
            disposables.Add(clickSubscription);
            KeyPressEvent += OnKeyPress;
            disposables.Add(Disposable.Create(() =>
            {
                KeyPressEvent -= OnKeyPress;
            }));
        }

        /// <summary>
        /// Restores the colour captured by PrepareForShow, both locally and through the reactor,
        /// and then closes the popover.
        /// </summary>
        public void ConfirmPendingColor(object sender, EventArgs e)
        {
            currentColor = colorOnShow;
            colorReactor?.Input.OnNext(colorOnShow);
            closeAction?.Invoke();
        }

        /// <summary>
        /// Each swatch is 32x32 and starts selected only if it equals currentColor. It goes into
        /// colorButtons so UpdateSelection can reach it later.
        /// </summary>
        private Button CreateColorButton(Color color)
        {
            string cssColor = ColorExtensions.ToCssString(color);
            var selectedColorButton = new SelectedColorButton(cssColor)
            {
                WidthRequest = 32,
                HeightRequest = 32,
                IsSelected = color.Equals(currentColor)
            };
            colorButtons.Add(selectedColorButton);
            disposables.Add(selectedColorButton);
            var clickSubscription = Observable.FromEventPattern<EventHandler, EventArgs>(
                (handler) =>
                {
                    selectedColorButton.Clicked += handler;
                },
                (handler) =>
                {
                    selectedColorButton.Clicked -= handler;
                }).Subscribe(t => OnColorButtonClicked(t.Sender, t.EventArgs));
            disposables.Add(clickSubscription);
            return selectedColorButton;
        }

        private void OnColorButtonClicked(object sender, EventArgs e)
        {
            // Every mark is cleared first, so only the clicked swatch stays selected; the colour
            // reaches the view model only once the reactor exists after the first show.
            UpdateSelection(clearSelection: true);

            if (sender is SelectedColorButton sCButton)
            {
                sCButton.IsSelected = true;
                colorReactor?.Input.OnNext(sCButton.GetColor());
            }

            closeAction?.Invoke();
        }

        private void AddPresetColorGrid()
        {
            bodyBox.Add(CreateColorGrid(PresetColors, 10));
        }

        /// <summary>
        /// Lays items out row by row: with 10 columns, index 23 goes to column 23 % 10 = 3 and row
        /// 23 / 10 = 2.
        /// </summary>
        private Widget CreateColorGrid(ObservableCollection<Color> collection, int buttonColumns)
        {
            var grid = new Grid
            {
                ColumnHomogeneous = false,
                ColumnSpacing = 1u,
                RowHomogeneous = false,
                RowSpacing = 1u,
                Margin = 4
            };
            disposables.Add(grid);
            int index = 0;
            int count = collection.Count();
            List<Color> list = collection.ToList();
            while (index < count)
            {
                int column = index % buttonColumns;
                int row = index / buttonColumns;
                Color item = list[index];
                var button = CreateColorButton(item);
                grid.Attach(button, column, row, 1, 1);
                index++;
            }

            return grid;
        }

        private Widget CreateChannelColorGrid()
        {
            return CreateColorGrid(ChannelColors, 8);
        }

        private void AddChannelColorSection()
        {
            var themedCssWidget = new GarraRio.GTK.Helpers.Theme.ThemedCssProvider();
            disposables.Add(themedCssWidget);
            var vBox = new VBox();
            disposables.Add(vBox);
            var hBox = new HBox();
            disposables.Add(hBox);
            var vBox2 = new VBox();
            disposables.Add(vBox2);
            var vBox3 = new VBox();
            disposables.Add(vBox3);
            var label = new Label
            {
                Halign = Gtk.Align.Start,
                Margin = 4
            };
            disposables.Add(label);
            disposables.Add(label.Localize("CommonTerms.ChannelColors", false));
            vBox.Add(label);
            themedCssWidget.ThemeWidget(label);
            var widget = CreateChannelColorGrid();
            hBox.Add(widget);
            // During construction useCustomColor is still false, so the custom button starts white
            // and unselected; PrepareForShow corrects its selection later.
            customColorButton = new SelectedColorButton(useCustomColor ? currentColor : Color.White)
            {
                WidthRequest = 64,
                HeightRequest = 64,
                Margin = 4,
                IsSelected = useCustomColor
            };
            hBox.Add(customColorButton);
            vBox.Add(hBox);
            bodyBox.Add(vBox);
        }

        private void BuildLayout()
        {
            AddPresetColorGrid();
            AddChannelColorSection();
            Add(bodyBox);
        }

        /// <summary>
        /// The reactor is created only on the first show. Clearing isHidden before
        /// UpdateCurrentColor is what lets the refresh go through.
        /// </summary>
        public void PrepareForShow()
        {
            if (colorReactor == null)
            {
                CreateColorReactor();
            }

            isHidden = false;
            UpdateCurrentColor();
            colorOnShow = currentColor;
            UpdateSelection();
        }

        /// <summary>
        /// With clearSelection every button, including the custom one, is unselected and
        /// useCustomColor is left as is. Otherwise swatches equal to currentColor are selected, and
        /// the custom button is selected only when no preset or channel colour matches.
        /// </summary>
        private void UpdateSelection(bool clearSelection = false)
        {
            foreach (SelectedColorButton button in colorButtons)
            {
                button.IsSelected = !clearSelection && button.GetColor().Equals(currentColor);
            }

            if (!clearSelection)
            {
                useCustomColor = !PresetColors.Any((color) => color.Equals(currentColor)) && !ChannelColors.Any((color) => color.Equals(currentColor));
            }

            customColorButton.IsSelected = !clearSelection && useCustomColor;
        }

        public void ResetInput()
        {
            colorReactor?.Reset();
        }

        /// <summary>
        /// The reactor is bound to the same view model and expression and is disposed along with
        /// the body.
        /// </summary>
        private void CreateColorReactor()
        {
            colorReactor = new ColorInputReactor<TViewModel>(viewModel, valueExpression);
            disposables.Add(colorReactor);
        }

        public void OnKeyPress(object sender, KeyPressEventArgs e)
        {
            // Return and Escape both go to ConfirmPendingColor, so either key restores the colour
            // from show time and closes; other keys are ignored.
            switch (e.Event.Key)
            {
                case Gdk.Key.Return:
                    ConfirmPendingColor(sender, e);
                    break;

                case Gdk.Key.Escape:
                    ConfirmPendingColor(sender, e);
                    break;
            }
        }

        /// <summary>
        /// Disposing the collection releases the grids, swatches, subscriptions, dialog view models
        /// and reactor before the base EventBox is disposed.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                disposables.Dispose();
            }

            base.Dispose(disposing);
        }
    }
}
