/*
 * Renders one configured callback as a full-width button showing a themed icon and a name, with a
 * popover below it that holds the callback's option views and a remove control. Construction
 * builds the widgets, binds the label and the options collection to the view model, and then
 * invalidates the view model. Releasing the button opens the popover. The popover's Shown and
 * Hidden events drive IsPopupVisible, the button's selected flag and the icon state. Option
 * widgets are rebuilt whenever CallbackOptions changes, and they sit in their own disposable group
 * so they can be thrown away without touching the rest.
 */
using System;
using System.Collections.Specialized;
using System.Linq;
using System.Linq.Expressions;
using System.Reactive.Disposables;
using Gdk;
using Gtk;
using Key = Gdk.Key;
using Velbebex.MVVM.Base;
using Velbebex.MVVM.GTK;
using Velbebex.MVVM.IoC;
using Velbebex.MVVM.Resources;
using Velbebex.MVVM.ViewLocation;
using Velbebex.ViewModels.Actions.ActionCallbacks.CallbackItems;
using GarraRio.GTK.Controls;
using GarraRio.GTK.Controls.Themed;
using Velbebex.Services.Themes;
using GarraRioViews;

namespace GarraRio.GTK.Actions.Callbacks
{
    public class ActionCallbackItemView : Grid
    {
        private FixedSizedTextBox callbacklabel;
        private ThemedImage callbackicon;
        private ThemedGridButton callback;
        private Grid popovercontent;
        private Grid popoveroptions;
        private ThemedPopover popover;

        /// <summary>
        /// Both services are resolved from the global container each time an instance is created,
        /// so they must already be registered before any item view is built.
        /// </summary>
        private readonly Localizer localizer = VelbebexIoC.Default.Resolve<Localizer>();
        private readonly IViewLocator locator = VelbebexIoC.Default.Resolve<IViewLocator>();

        /// <summary>
        /// subscriptions owns the widgets and event detachments that live as long as the view;
        /// popovercontentsubscriptions holds only the option widgets, which are replaced on every
        /// CallbackOptions change.
        /// </summary>
        private readonly CompositeDisposable subscriptions = new CompositeDisposable();
        private readonly CompositeDisposable popovercontentsubscriptions = new CompositeDisposable();

        private readonly ActionCallbackItemViewModel viewModel;

        public ActionCallbackItemView(ActionCallbackItemViewModel vm)
        {
            // The order matters: BindToViewModel reads callbacklabel, which exists only after
            // SetupComponents, and Invalidate runs last so anything it raises reaches handlers
            // that are already attached.
            viewModel = vm;
            SetupComponents();
            BindToViewModel();
            viewModel.Invalidate();
        }

        private void SetupComponents()
        {
            Valign = Align.Fill;
            Vexpand = false;
            Halign = Align.Fill;
            Hexpand = true;
            MarginBottom = 5;

            //!!! Button with Popover !!!//
            callback = new ThemedGridButton(false, Align.Center, Align.Fill)
            {
                HeightRequest = 22,
                Valign = Align.Center,
                Halign = Align.Fill,
                Hexpand = true,
                Rounded = true,
                Bordered = true,
            };
            callback.StyleContext.AddClass("ptib_normal");
            callback.ButtonReleaseEvent += OnCallbackButtonReleaseEvent;
            subscriptions.Add(Disposable.Create(() => callback.ButtonReleaseEvent -= OnCallbackButtonReleaseEvent));
            callback.StateChanged += OnStateChanged;
            subscriptions.Add(Disposable.Create(() => callback.StateChanged -= OnStateChanged));

            Grid contentgrid = new Grid()
            {
                Valign = Align.Start,
                Vexpand = false,
                Halign = Align.Fill,
                Hexpand = true
            };

            // The icon resource name is built from CallbackId; for example, an id of Sound gives
            // "IconsImages.Actions_Callback_Sound_104x64".
            callbackicon = new ThemedImage("IconsImages.Actions_Callback_" + viewModel.CallbackId + "_104x64", false, 26, 16)
            {
                MarginLeft = 4,
                Visible = true,
                NoShowAll = true
            };

            callbacklabel = new FixedSizedTextBox()
            {
                Valign = Align.Center,
                Halign = Align.Fill,
                Hexpand = false,
                Vexpand = false,
                Ellipsize = Pango.EllipsizeMode.Middle,
                CropText = true,
                MaxFontSize = FontSizeVariables.FixedTextMaxFontSize,
                MarginLeft = 8
            };
            
            // The label sits inside this sizer, and the sizer's allocated width sets the label's
            // MaxWidth in OnSizeAllocated.
            FixedBox contentsizer = new FixedBox(true,false)
            {
                Hexpand=true,
                Vexpand=true,
            };
            contentsizer.SizeAllocated+=OnSizeAllocated;
            subscriptions.Add(Disposable.Create(() => contentsizer.SizeAllocated-=OnSizeAllocated));
            contentsizer.Add(callbacklabel);

            // Disposing subscriptions disposes these widgets along with the handler detachments.
            subscriptions.Add(callback);
            subscriptions.Add(callbackicon);
            subscriptions.Add(callbacklabel);
            subscriptions.Add(contentsizer);
            subscriptions.Add(contentgrid);

            
            contentgrid.Attach(callbackicon, 0, 0, 1, 1);
            contentgrid.Attach(contentsizer, 1, 0, 1, 1);
            callback.ContentGrid.Add(contentgrid);
            Add(callback);

            // Hidden from the start when there are no options; NoShowAll keeps the ShowAll calls
            // from overriding that, and OnCallbackOptionsCollectionChanged updates the flag later.
            popoveroptions = new Grid()
            {
                Halign = Align.Fill,
                Hexpand = true,
                Valign = Align.Start,
                Vexpand = false,
                MarginBottom = 10,
                Visible = viewModel.CallbackOptions.Any(),
                NoShowAll = true
            };

            // The popover is built before ShowAll because it is anchored on callback and places
            // popoveroptions inside its content.
            SetupPopoverComponents();
            ShowAll();
        }

        private void SetupPopoverComponents()
        {
            popovercontent = new Grid()
            {
                Halign = Align.Fill,
                Hexpand = true,
                Valign = Align.Start,
                Vexpand = false,
                ColumnHomogeneous = true,
                RowHomogeneous = false,
                Margin = 5,
                WidthRequest = 210,
            };

            popover = new ThemedPopover(callback)
            {
                Position = PositionType.Bottom,
                Child = popovercontent,
            };
            subscriptions.Add(popover);
            popover.Shown += OnPopoverShown;
            popover.Hidden += OnPopoverHidden;
            // Syncs the initial button and icon state with whatever visibility the popover has
            // when it is created.
            IsPopupVisible = popover.Visible;
            PopoverStateUpdated(IsPopupVisible);
            popover.KeyPressEvent += OnPopoverComponentKeyPressEvent;
            subscriptions.Add(Disposable.Create(() =>
            {
                popover.Shown -= OnPopoverShown;
                popover.Hidden -= OnPopoverHidden;
                popover.KeyPressEvent -= OnPopoverComponentKeyPressEvent;
            }));

            popovercontent.Attach(new Box(Orientation.Horizontal, 0), 0, 0, 3, 1);
            popovercontent.Attach(popoveroptions, 0, 0, 3, 1);

            // The remove control's view is found through the view locator from the runtime type of
            // RemoveCallbackViewModel; if no Widget comes back, the popover has no remove control.
            Widget popoverremovebutton = locator.CreateView(viewModel.RemoveCallbackViewModel.GetType(), viewModel.RemoveCallbackViewModel) as Widget;
            if (popoverremovebutton != null)
            {
                popovercontent.Attach(popoverremovebutton, 0, 1, 2, 1);
                subscriptions.Add(popoverremovebutton);
            }

            PopulateContentOptions();
        }

        private void PopulateContentOptions()
        {
            // i counts only widgets actually attached, so options without a view leave no empty
            // rows; for example, three options where the second has no view land in rows 0 and 1.
            int i = 0;
            foreach (ViewModelBase option in viewModel.CallbackOptions)
            {
                if (locator.CreateView(option.GetType(), option) is Widget widget)
                {
                    popoveroptions.Attach(widget, 0, i, 4, 1);
                    popovercontentsubscriptions.Add(widget);
                    i++;
                }
            }
        }

        private void OnPopoverHidden(object sender, System.EventArgs e)
        {
            IsPopupVisible = false;
            PopoverStateUpdated(false);
        }
        private void OnPopoverShown(object sender, EventArgs eventArgs)
        {
            IsPopupVisible = true;
            PopoverStateUpdated(true);
        }

        private void BindToViewModel()
        {
            viewModel.CallbackOptions.CollectionChanged += OnCallbackOptionsCollectionChanged;
            subscriptions.Add(Disposable.Create(() => viewModel.CallbackOptions.CollectionChanged -= OnCallbackOptionsCollectionChanged));
            // The label follows viewModel.Name. When Name is null or whitespace it falls back to
            // the localized string keyed by CallbackId, such as "Actions.Callback_Sound_ItemText"
            // for an id of Sound. In both cases a fixed prefix comes first.
            subscriptions.Add(callbacklabel.Localize(()=>callbacklabel.ContentText, viewModel, new Expression<Func<object>>[] { () => viewModel.Name }, _ => "\\{}"+(string.IsNullOrWhiteSpace(viewModel.Name)? localizer.GetString("Actions.Callback_"+viewModel.CallbackId+"_ItemText") : viewModel.Name)));
        }

        private void OnCallbackButtonReleaseEvent(object o, ButtonReleaseEventArgs args)
        {
            // The popover opens on release, and its Shown handler then marks the button selected.
            popover.ShowAll();
        }

        private void OnCallbackOptionsCollectionChanged(object sender, NotifyCollectionChangedEventArgs e)
        {
            // Rebuilds every option row instead of applying the single change: children leave the
            // grid first, then Clear disposes the old widgets, then fresh views are created from
            // the current collection.
            popoveroptions.Visible = viewModel.CallbackOptions.Any();
            while (popoveroptions.Children.Length > 0)
            {
                popoveroptions.Remove(popoveroptions.Children[0]);
            }

            popovercontentsubscriptions.Clear();
            PopulateContentOptions();
        }

        private void PopoverStateUpdated(bool newstate)
        {
            // callback's selected flag mirrors popover visibility; the icon is refreshed
            // afterwards because UpdateIconState reads that flag.
            callback.IsSelected = newstate;
            UpdateIconState();
        }

        private void OnStateChanged(object sender, StateChangedArgs args)
        {
            UpdateIconState();
        }

        private void UpdateIconState()
        {
            // Maps the button's GTK state to an icon state. Normal gives NormalActive while the
            // popover is open and Normal when it is closed. Selected and any unlisted state leave
            // the icon unchanged.
            switch(callback.State)
            {
                case StateType.Normal:
                callbackicon.CurrentState = callback.IsSelected ? ThemedIconState.NormalActive : ThemedIconState.Normal;
                break;
                case StateType.Insensitive:
                callbackicon.CurrentState = ThemedIconState.Insensitive;
                break;
                case StateType.Prelight:
                callbackicon.CurrentState = ThemedIconState.PrelightDefault;
                break;
                case StateType.Active:
                callbackicon.CurrentState = ThemedIconState.PressedHighlight;
                break;
                case StateType.Selected:
                default:
                break;
            }
        }

        /// <summary>
        /// Worked example: an allocation 150 pixels wide gives a MaxWidth of 140, and one 5 pixels
        /// wide gives 1.
        /// </summary>
        private void OnSizeAllocated(object o, SizeAllocatedArgs args)
        {
            //We take the width given by the parent and remove the width of the icon and spacing all in pixels which we know from the current theme/settings
            callbacklabel.MaxWidth = Math.Max(args.Allocation.Width-10,1); //OnSizeAllocated can be called as early as the one after Show() hence why it can be negative at this point
        }

        /// <summary>
        /// True while the popover is showing; it is set from popover.Visible during setup and then
        /// by the Shown and Hidden handlers.
        /// </summary>
        public bool IsPopupVisible { get; private set; }

        private void OnPopoverComponentKeyPressEvent(object o, KeyPressEventArgs args)
        {
            // Space, Return and keypad Enter are reported as handled, so GTK passes them no
            // further; every other key goes on propagating.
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
                // Hiding happens before the subscriptions are disposed, so if the popover is open
                // its Hidden handler still runs against live widgets; the option widgets are
                // disposed after the main group.
                popover.Hide();
                subscriptions.Dispose();
                popovercontentsubscriptions.Dispose();
            }
            
            base.Dispose(disposing);
        }
    }
}
