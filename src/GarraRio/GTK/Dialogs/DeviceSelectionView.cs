/*
 * Shows a lightbox dialog that lists the devices held in a DeviceSelectionViewModel, with one
 * DeviceItemView per item, and lets the user open the selected one. The constructor builds the
 * widget tree first and then binds to the view model. Cancel and Refresh run its commands, and
 * changes to Opening and DialogOpen toggle the buttons or close the dialog. DeviceList collection
 * events add, remove or clear item views. The selection lives in _currentDevice, which changes
 * when focus moves within the list or when the first device appears, and that item's
 * EnabledChanged event decides whether OK is sensitive. Bindings, CSS providers and buttons are
 * gathered in _subscriptions and released in Dispose.
 */
using System;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.Linq;
using System.Reactive.Disposables;
using System.Reactive.Linq;
using Gtk;
using Velbebex.Interfaces.UI;
using Velbebex.MVVM.Base;
using Velbebex.MVVM.GTK;
using Velbebex.MVVM.Interfaces;
using Velbebex.MVVM.IoC;
using Velbebex.MVVM.ViewLocation;
using Velbebex.ViewModels.Dialogs;
using GarraRio.GTK.Controls;
using GarraRio.GTK.Controls.Themed;
using GarraRio.GTK.DialogService;
using GarraRio.GTK.Helpers.Theme;
using GarraRioViews;

namespace GarraRio.GTK.Dialogs
{
    public class DeviceSelectionView : LightBoxView
    {
        /// <summary>
        /// Resolved once for the type and used so that every change to the OK button's sensitivity
        /// made through UpdateDeviceChecksView runs via InvokeOnMainThread.
        /// </summary>
        private static readonly ISynchronizer synchronize = VelbebexIoC.Default.Resolve<ISynchronizer>(VelbebexIoC.DefaultInstanceName);
        private readonly DeviceSelectionViewModel _vm;
        private readonly CompositeDisposable _subscriptions = new CompositeDisposable();
        private readonly IViewLocator _locator = VelbebexIoC.Default.Resolve<IViewLocator>(VelbebexIoC.DefaultInstanceName);
        private ThemedSlider _scroller;
        private FixedButton _okayButton;
        private FixedButton _cancelButton;
        private FixedButton _refreshButton;
        private VBox _listBox;
        /// <summary>
        /// Item views kept in view-model order. UpdateList repacks _listBox from this list, and
        /// Dispose disposes each entry.
        /// </summary>
        private List<DeviceItemView> _devices = new List<DeviceItemView>();
        /// <summary>
        /// The selected item. It holds the Selected state flag and has UpdateDeviceChecksView
        /// subscribed to its EnabledChanged event, and the OK button opens it.
        /// </summary>
        private DeviceItemView _currentDevice;
        /// <summary>
        /// Makes OnShow set DialogOpen to true on the first Shown event only.
        /// </summary>
        private bool _firstOpen = true;

        /// <summary>
        /// If vm is not a DeviceSelectionViewModel, the constructor returns before any layout or
        /// binding is made. Invalidate is called last, after AttachViewModel has subscribed to the
        /// view model.
        /// </summary>
        public DeviceSelectionView(ViewModelBase vm)
            : base(vm as ILightboxViewModel)
        {
            _vm = vm as DeviceSelectionViewModel;
            if (_vm == null)
            {
                return;
            }
            Shown += OnShow;

            CreateViewLayout();
            AttachViewModel();
            _vm?.Invalidate();
        }

        private void OnShow(object sender, EventArgs e)
        {
            if (_firstOpen)
            {
                _firstOpen = false;
                _vm.DialogOpen = true;
            }
        }

        /// <summary>
        /// OK is not bound to a command. It asks the selected item to open its device and does
        /// nothing while no item is selected.
        /// </summary>
        private void OpenDeviceOnClick(object sender, EventArgs e)
        {
            _currentDevice?.OpenDevice();
        }

        /// <summary>
        /// Builds the widget tree. The root VBox holds the localized intro label above an HBox. The
        /// left column holds the scrolled list (_scroller, then an EventBox, then _listBox), and
        /// the right column holds OK and Cancel at the top and Refresh packed at the end.
        /// </summary>
        private void CreateViewLayout()
        {
            var themedCssProvider = new ThemedCssProvider();
            _subscriptions.Add(themedCssProvider);

            _scroller = new ThemedSlider(true, false, false, null, null)
            {
                Vexpand = true,
                Valign = Align.Fill,
            };
            _subscriptions.Add(_scroller);

            var root = new VBox()
            {
                Name = "OuterContainer",
                Vexpand = true,
                Valign = Align.Fill,
                Margin = 5
            };
            Content.Add(root);

            var deviceText = new Label("")
            {
                MarginRight = 5,
                Justify = Justification.Fill,
                MaxWidthChars = 75,
                Halign = Align.Start,
                LineWrap = true,
                LineWrapMode = Pango.WrapMode.Word,
            };
            // Localize returns a disposable binding, so it is kept in _subscriptions and ends
            // together with the view.
            _subscriptions.Add(deviceText.Localize("DeviceOpening.DeviceSelectionText"));
            root.PackStart(deviceText, false, false, 0);

            var belowContainer = new HBox()
            {
                Name = "BelowContainer",
                Vexpand = true,
                Valign = Align.Fill
            };
            root.PackStart(belowContainer, true, true, 5);


            var leftBox = new VBox()
            {
                Name = "LeftBox"
            };
            belowContainer.PackStart(leftBox, true, true, 0);


            var rightBox = new VBox()
            {
                Name = "RightBox"
            };
            belowContainer.PackStart(rightBox, true, true, 5);


            var innerContainer = new HBox()
            {
                Name = "BoxCentre",
            };
            leftBox.PackStart(innerContainer, true, true, 0);

            var listContainer = new EventBox()
            {
                Name = "ListContainer",
                Valign = Align.Fill,
                Vexpand = true,
            };
            _scroller.Add(listContainer);
            innerContainer.PackStart(_scroller, true, true, 0);

            _listBox = new VBox()
            {
                Name = "ListBox",
                Expand = true,
                Valign = Align.Fill,
            };
            listContainer.Add(_listBox);

            _okayButton = new FixedButton("okay", true, true)
            {
                WidthRequest = 80,
                HeightRequest = 30
            };
            _subscriptions.Add(_okayButton);
            _subscriptions.Add(_okayButton.Localize("CommonTerms.OK"));
            rightBox.PackStart(_okayButton, false, false, 5);

            _cancelButton = new FixedButton("cancel", true, true)
            {
                WidthRequest = 80,
                HeightRequest = 30
            };
            _subscriptions.Add(_cancelButton);
            _subscriptions.Add(_cancelButton.Localize("CommonTerms.Cancel"));
            rightBox.PackStart(_cancelButton, false, false, 5);

            _refreshButton = new FixedButton("refresh", true, true)
            {
                WidthRequest = 80,
                HeightRequest = 30,
                Sensitive = false
            };
            _subscriptions.Add(_refreshButton);
            _subscriptions.Add(_refreshButton.Localize("CommonTerms.RefreshListText"));
            rightBox.PackEnd(_refreshButton, false, false, 5);

            var engine = new VariableSubstitutionEngine();
            var deviceTextThemer = new ThemeCssProvider("", engine);
            deviceTextThemer.ThemeWidget(
                deviceText,
                new[]
                {
                    "velbebex_medium_font_size"
                },
                false);
            _subscriptions.Add(deviceTextThemer);
            _subscriptions.Add(Title.Localize("Toolbars.ConnectDeviceText"));
            _okayButton.FocusOnClick = false;
            _okayButton.Clicked += OpenDeviceOnClick;
            // Moving keyboard focus onto an item in the list makes that item the selection.
            _listBox.FocusChildSet += ItemsListFocusChanged;

            themedCssProvider.ThemeWidget(deviceText);
            // The dialog requests 500 by 400 pixels and the list column 375 pixels, which leaves
            // the rest of the width for the button column.
            SetSizeRequest(500, 400);
            leftBox.WidthRequest = 375;

            ShowAll();
        }

        private void ItemsListFocusChanged(object o, FocusChildSetArgs args)
        {
            // When focus leaves the list, the child is null, so the current selection is kept.
            if (args.Child == null)
            {
                return;
            }

            UpdateCurrentDevice(args.Child as DeviceItemView);
        }

        /// <summary>
        /// Binds commands and properties, then creates views for the items already in DeviceList,
        /// because CollectionChanged only reports later changes. The first of those items becomes
        /// the selection.
        /// </summary>
        private void AttachViewModel()
        {
            _subscriptions.Add(_cancelButton.AttachObserver(_vm.CloseCommand));
            _subscriptions.Add(_vm.AttachMethodUp(() => _vm.Opening, UpdateOpening));
            _subscriptions.Add(_vm.AttachMethodUp(() => _vm.DialogOpen, UpdateDialogOpen));
            _subscriptions.Add(_refreshButton.AttachObserver(_vm.RefreshCommand));
            // Wrapping CollectionChanged in an observable means that disposing this subscription
            // also removes the event handler.
            var listUpdatesHandler =
                Observable.FromEventPattern<NotifyCollectionChangedEventHandler, NotifyCollectionChangedEventArgs>(
                        p => _vm.DeviceList.CollectionChanged += p, p => _vm.DeviceList.CollectionChanged -= p)
                    .Subscribe(p => OnCollectionChanged(p.Sender, p.EventArgs));
            _subscriptions.Add(listUpdatesHandler);
            if (_vm.DeviceList.Count > 0)
            {
                foreach (DeviceItemViewModel deviceVm in _vm.DeviceList)
                {
                    // The view is created by the locator from the item's runtime type. The as cast
                    // yields null if the result is not a DeviceItemView.
                    var view = _locator.CreateView(deviceVm.GetType(), new object[] { deviceVm }) as DeviceItemView;
                    _devices.Add(view);
                    _listBox.PackStart(view, false, false, 2);
                }

                if (_listBox.Children.Length > 0 && _listBox.Children[0] is DeviceItemView deviceItemView)
                {
                    UpdateCurrentDevice(deviceItemView);
                }
                ShowAll();

            }
            else
            {
                // With no devices, OK stays disabled until a device is added.
                UpdateDeviceChecksView(false);
            }
        }

        /// <summary>
        /// Moves the selection. The old item loses the EnabledChanged handler and is reset to
        /// Normal, which clears Selected because the clear argument is true. The new item gets
        /// Selected and the handler, and OK then follows the new item's Sensitive value.
        /// </summary>
        private void UpdateCurrentDevice(DeviceItemView deviceItemView)
        {
            if (_currentDevice != null)
            {
                _currentDevice.EnabledChanged -= UpdateDeviceChecksView;
                _currentDevice.SetStateFlags(StateFlags.Normal, true);

            }

            _currentDevice = deviceItemView;
            _currentDevice.SetStateFlags(StateFlags.Selected, true);
            _currentDevice.EnabledChanged += UpdateDeviceChecksView;

            UpdateDeviceChecksView(deviceItemView.Sensitive);
        }

        /// <summary>
        /// Its signature matches EnabledChanged, so it serves both as that event's handler and as a
        /// direct setter for the OK button.
        /// </summary>
        private void UpdateDeviceChecksView(bool value)
        {
            synchronize.InvokeOnMainThread(
                () =>
                {
                    _okayButton.Sensitive = value;
                });
        }

        private void UpdateDialogOpen(bool arg)
        {
            // A DialogOpen change to false closes the dialog through CloseCommand.
            if (!arg)
            {
                _vm.CloseCommand.Execute(null);
            }
        }

        /// <summary>
        /// While a device is opening, OK and Cancel are both disabled. Afterwards Cancel is enabled
        /// again and OK follows the selected item, or is enabled if no item is selected. With an
        /// empty list the method returns early, so OK keeps the disabled state set in
        /// AttachViewModel.
        /// </summary>
        private void UpdateOpening(bool openingDevice)
        {
            if (_vm.DeviceList.Count == 0)
            {
                return;
            }
            if (openingDevice)
            {
                _okayButton.Sensitive = false;
                _cancelButton.Sensitive = false;
                return;
            }

            _okayButton.Sensitive = _currentDevice?.Sensitive ?? true;
            _cancelButton.Sensitive = true;
        }

        /// <summary>
        /// Keeps the item views in step with DeviceList. Example: two items are added to an empty
        /// list. The first item finds no children, so it becomes the selection and UpdateList packs
        /// it alone. The second item makes _devices hold two views, so UpdateList rebuilds the
        /// order from DeviceList. With two children after the loop, the selection is not changed
        /// again.
        /// </summary>
        private void OnCollectionChanged(object o, NotifyCollectionChangedEventArgs notifyCollectionChangedEventArgs)
        {
            switch (notifyCollectionChangedEventArgs.Action)
            {
                case NotifyCollectionChangedAction.Add:
                    foreach (DeviceItemViewModel item in notifyCollectionChangedEventArgs.NewItems)
                    {
                        if (_locator.CreateView(item.GetType(), new object[] { item }) is DeviceItemView view)
                        {
                            if (_listBox.Children.Length == 0)
                            {
                                UpdateCurrentDevice(view);
                            }
                            _devices.Add(view);
                            UpdateList();
                        }
                    }

                    // A single remaining child is selected again, which also refreshes the OK
                    // state for it.
                    if (_listBox.Children.Length == 1 && _listBox.Children[0] is DeviceItemView deviceItemView)
                    {
                        UpdateCurrentDevice(deviceItemView);
                    }
                    break;

                case NotifyCollectionChangedAction.Remove:
                    if (notifyCollectionChangedEventArgs.OldItems != null)
                    {
                        foreach (var item in notifyCollectionChangedEventArgs.OldItems.OfType<DeviceItemViewModel>())
                        {
                            // A removed item is matched to its view by Model and Serial only. The
                            // view is then taken out of _devices and _listBox and disposed.
                            var removedItem = _listBox.AllChildren.OfType<DeviceItemView>()
                                                      .FirstOrDefault<DeviceItemView>(a =>
                                                                                          a.Model == item.ModelNumber
                                                                                          && a.Serial == item.SerialNumber);
                            if (removedItem != null)
                            {
                                _devices.Remove(removedItem);
                                _listBox.Remove(removedItem);
                                removedItem.Dispose();
                            }
                        }
                    }

                    // Once the list is empty, the selection is dropped along with its
                    // EnabledChanged handler.
                    if (_listBox.Children.Length == 0 && _currentDevice != null)
                    {
                        _currentDevice.EnabledChanged -= UpdateDeviceChecksView;
                        _currentDevice = null;
                    }
                    break;
                // Reset empties _devices and takes each view out of _listBox. Actions with no case
                // here go straight to ShowAll.
                case NotifyCollectionChangedAction.Reset:
                    while (_devices.Count > 0)
                    {
                        _listBox.Remove(_devices[0]);
                        _devices.RemoveAt(0);
                    }
                    break;
            }
            // ShowAll makes newly packed views visible.
            _listBox.ShowAll();
        }

        /// <summary>
        /// Repacks _listBox from _devices and does nothing when _devices is empty. With two or more
        /// views, _devices is rebuilt in DeviceList order by matching Serial, Model and Variant,
        /// and views with no matching item are dropped. Example: if _devices is [B, A] and
        /// DeviceList is [A, B], the box receives A and then B.
        /// </summary>
        private void UpdateList()
        {
            if (_devices == null || _devices.Count == 0)
            {
                return;
            }

            while (_listBox.Children.Length != 0)
            {
                _listBox.Remove(_listBox.Children[0]);
            }

            if (_devices.Count == 1)
            {
                _listBox.PackStart(_devices[0], false, false, 2);

                return;
            }
            _devices = _vm.DeviceList
                          .Select(a => _devices.FirstOrDefault(b => b.Serial == a.SerialNumber && b.Model == a.ModelNumber && b.Variant == a.Variant))
                          .Where(a => a != null)
                          .ToList();
            foreach (var device in _devices)
            {
                _listBox.PackStart(device, false, false, 2);
            }
        }

        /// <summary>
        /// Calls base first, then disposes the subscriptions and each item view, and detaches the
        /// selection and focus handlers added in UpdateCurrentDevice and CreateViewLayout.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            base.Dispose(disposing);
            if (disposing)
            {
                _subscriptions.Dispose();
                foreach (var device in _devices)
                {
                    device.Dispose();
                }

                if (_currentDevice != null)
                {
                    _currentDevice.EnabledChanged -= UpdateDeviceChecksView;
                }
                _listBox.FocusChildSet -= ItemsListFocusChanged;
                Shown -= OnShow;
            }
        }
    }
}
