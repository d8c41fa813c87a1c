/*
 * Shows the list of callbacks for an action under a localized heading, plus an add button whose
 * popover offers one view per entry of AddCallbackItems, laid out four to a row. The list itself
 * is an ItemsControl over CallbackItems with ActionCallbackItemView as its item view. Releasing
 * the add button opens the popover, and any change to CallbackItems closes it. Changes to
 * AddCallbackItems rebuild the popover's buttons from scratch.
 */
using System.Collections.Specialized;
using System.Reactive.Disposables;
using Gdk;
using Gtk;
using Key = Gdk.Key;
using Velbebex.MVVM.GTK;
using Velbebex.MVVM.IoC;
using Velbebex.MVVM.ViewLocation;
using Velbebex.ViewModels.Actions.ActionCallbacks;
using Velbebex.ViewModels.Actions.ActionCallbacks.CallbackItems;
using GarraRio.GTK.Controls;
using GarraRio.GTK.Helpers.Theme;
using GarraRio.GTK.Controls.Themed;

namespace GarraRio.GTK.Actions.Callbacks
{
    public class ActionCallbacksView : Grid
    {
        private Label callbackslabel;
        private FixedButton button;
        private Grid popovercontent;
        private ThemedPopover popover;

        private readonly IViewLocator locator = VelbebexIoC.Default.Resolve<IViewLocator>();

        private readonly CompositeDisposable subscriptions = new CompositeDisposable();
        private readonly CompositeDisposable addbuttonsubscriptions = new CompositeDisposable();
        private readonly CompositeDisposable contentsubscriptions = new CompositeDisposable();

        private readonly ActionCallbacksViewModel viewModel;

        /// <summary>
        /// The order is required: SetupComponents creates button and callbackslabel,
        /// SetupButtonComponents creates popovercontent and themes the label, and
        /// SetupPopoverComponents puts popovercontent into a popover anchored on button. Swapping
        /// any two steps would make a later one read a field that is still null.
        /// </summary>
        public ActionCallbacksView(ActionCallbacksViewModel vm)
        {
            viewModel = vm;
            SetupComponents();
            SetupButtonComponents();
            SetupPopoverComponents();
            BindToViewModel();
        }

        private void SetupComponents()
        {
            Valign = Align.Start;
            Vexpand = true;
            Halign = Align.Fill;
            Hexpand = true;
            MarginBottom = 10;


            // Homogeneous columns: the label and the item list span three columns and the add
            // button two, so the button takes two thirds of the width.
            Grid grid = new Grid()
            {
                ColumnHomogeneous = true,
                Valign = Align.Start,
                Vexpand = false,
                Halign = Align.Fill,
                Hexpand = true,
            };


            callbackslabel = new Label()
            {
                Valign = Align.Start,
                Halign = Align.Start,
                HeightRequest = 15,
                MarginBottom = 5,
            };

            //!!! Button with Popover !!!//
            button = new FixedButton(true, true)
            {
                HeightRequest = 22,
                Valign = Align.Center,
                Halign = Align.Fill,
                Hexpand = true,
                MarginBottom = 10,
            };
            button.ButtonReleaseEvent += OnButtonReleaseEvent;
            subscriptions.Add(Disposable.Create(() => button.ButtonReleaseEvent -= OnButtonReleaseEvent));

            // The list is driven by CallbackItems, and each item is shown as an
            // ActionCallbackItemView.
            ItemsControl<ActionCallbackItemViewModel, ActionCallbackItemView> callbacks = new ItemsControl<ActionCallbackItemViewModel, ActionCallbackItemView>(viewModel.CallbackItems);

            subscriptions.Add(callbackslabel);
            subscriptions.Add(callbacks);
            subscriptions.Add(button);
            grid.Attach(callbackslabel, 0, 0, 3, 1);
            grid.Attach(button, 0, 1, 2, 1);
            grid.Attach(callbacks, 0, 2, 3, 1);
            Add(grid);
            ShowAll();
        }

        private void SetupPopoverComponents()
        {
            popover = new ThemedPopover(button)
            {
                Position = PositionType.Bottom,
                Child = popovercontent,
            };
            subscriptions.Add(popover);
            popover.KeyPressEvent += OnPopoverComponentKeyPressEvent;
            subscriptions.Add(Disposable.Create(() => popover.KeyPressEvent -= OnPopoverComponentKeyPressEvent));
        }

        private void SetupButtonComponents()
        {
            // Row-homogeneous, so every row of add buttons has the same height.
            popovercontent = new Grid()
            {
                Halign = Align.Fill,
                Hexpand = true,
                Valign = Align.Start,
                Vexpand = false,
                ColumnHomogeneous = true,
                RowHomogeneous = true,
                Margin = 5,
            };

            PopulateContentOptions();

            // The provider is kept in subscriptions so that its lifetime matches the view's.
            ThemedCssProvider cssprovider = new ThemedCssProvider();
            subscriptions.Add(cssprovider);
            cssprovider.ThemeWidget(callbackslabel);
        }

        private void BindToViewModel()
        {
            viewModel.AddCallbackItems.CollectionChanged += OnAddCallbackItemsCollectionChanged;
            subscriptions.Add(Disposable.Create(() => viewModel.AddCallbackItems.CollectionChanged -= OnAddCallbackItemsCollectionChanged));
            viewModel.CallbackItems.CollectionChanged += OnItemsCollectionChanged;
            subscriptions.Add(Disposable.Create(() => viewModel.CallbackItems.CollectionChanged -= OnItemsCollectionChanged));

            // Both texts come from localization keys and are held as subscriptions, which are
            // released on dispose.
            subscriptions.Add(callbackslabel.Localize("Actions.Actions"));
            subscriptions.Add(button.Localize("Actions.AddCallback"));
        }

        //!!! Add Callbacks Buttons !!!//
        void OnButtonReleaseEvent(object o, ButtonReleaseEventArgs args)
        {
            popover.ShowAll();
        }

        private void OnAddCallbackItemsCollectionChanged(object sender, NotifyCollectionChangedEventArgs e)
        {
            //Add or Remove runtime callbacks buttons
            while (popovercontent.Children.Length > 0)
            {
                popovercontent.Remove(popovercontent.Children[0]);
            }

            // Clear disposes the old add-button widgets only after they have left the grid;
            // PopulateContentOptions then recreates them from the current collection.
            addbuttonsubscriptions.Clear();
            PopulateContentOptions();
        }

        private void OnItemsCollectionChanged(object sender, NotifyCollectionChangedEventArgs e)
        {
            // Any change to CallbackItems, such as an addition or a removal, closes the add
            // popover.
            popover.Hide();
        }

        private void PopulateContentOptions()
        {
            int i = 0;
            foreach(var viewmodel in viewModel.AddCallbackItems)
            {
                if (locator.CreateView(viewmodel.GetType(), viewmodel) is Widget widget)
                {
                    // Four buttons per row, filled left to right; for example, the sixth attached
                    // view (i = 5) goes to column 1, row 1. i advances only for entries that yield
                    // a Widget, so no cells are left empty.
                    popovercontent.Attach(widget, i%4, (i/4), 1, 1);
                    addbuttonsubscriptions.Add(widget);
                    i++;
                }
            }
        }

        private void OnPopoverComponentKeyPressEvent(object o, KeyPressEventArgs args)
        {
            // Same filtering as the item view: space, Return and keypad Enter are consumed, and
            // all other keys propagate.
            switch (args.Event.Key)
            {
                case Key.space:
                case Key.Return:
                case Key.KP_Enter:
                    args.RetVal = true;
                    break;
                default:
                    args.RetVal = false;
                    break;
            }
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                subscriptions.Dispose();
                addbuttonsubscriptions.Dispose();
                contentsubscriptions.Dispose();
            }
            base.Dispose(disposing);
        }
    }
}
