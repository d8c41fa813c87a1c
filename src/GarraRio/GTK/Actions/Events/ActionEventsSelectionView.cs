/*
 * Lets the user choose the event that triggers an action. A header sits above a display area that
 * shows the current event's icon and localized name next to a button. Releasing the button opens a
 * popover whose grid holds one tile per item in the view model's Events, four to a row. When
 * CurrentEvent changes, the icon is rebuilt, the name label is re-localized and the popover
 * closes. Popover tiles belong to their own composite, so they can be disposed and rebuilt
 * whenever Events changes, while the long-lived widgets, bindings and handler removals stay in the
 * main composite.
 */
using System;
using System.Linq.Expressions;
using System.Collections.Specialized;
using GarraRio.GTK.Controls;
using GarraRio.GTK.Controls.Themed;
using GarraRio.GTK.Helpers.Theme;
using Gtk;
using Velbebex.MVVM.IoC;
using Velbebex.MVVM.Resources;
using Velbebex.ViewModels.Actions.ActionEvents;
using Velbebex.MVVM.ViewLocation;
using Velbebex.MVVM.GTK;
using Velbebex.MVVM.Base;
using GarraRioViews;

namespace GarraRio.GTK.Actions.Events
{
    public class ActionEventsSelectionView : Grid
    {
        private readonly ActionEventsSelectionViewModel _viewModel;
        private readonly IViewLocator _viewLocator = VelbebexIoC.Default.Resolve<IViewLocator>(VelbebexIoC.DefaultInstanceName);
        private readonly Localizer _localizer = VelbebexIoC.Default.Resolve<Localizer>(VelbebexIoC.DefaultInstanceName);

        private readonly System.Reactive.Disposables.CompositeDisposable _disposables =
            new System.Reactive.Disposables.CompositeDisposable();

        /// <summary>
        /// Holds only the popover tiles; ClearThemedPopover disposes and empties it on each
        /// rebuild.
        /// </summary>
        private readonly System.Reactive.Disposables.CompositeDisposable _optionsDisposables =
            new System.Reactive.Disposables.CompositeDisposable();

        private Grid _eventDisplayContainer;
        private Label _eventHeaderLabel;
        private Label _optionsPopoverLabel;
        private ThemedGridButton _eventImageButton;
        private ThemedImage _actionsEventDisplayImage;
        private FixedSizedTextBox _actionsEventDisplayLabel;
        private Grid _optionsPopoverGrid;
        private ThemedPopover _popoverContainer;

        /// <summary>
        /// Create must run before AttachThemedPopover, because those bindings target widgets and
        /// the popover that Create builds. Invalidate is called last, after every subscription is
        /// in place.
        /// </summary>
        public ActionEventsSelectionView(ActionEventsSelectionViewModel vm)
        {
            _viewModel = vm;
            Create();
            AttachThemedPopover();
            _viewModel.Invalidate();
        }

        private void Create()
        {
            var actionEvents = new VBox(false, 0);

            Halign = Align.Fill;
            Hexpand = false;

            _eventHeaderLabel = new Label
            {
                Valign = Align.Start,
                Halign = Align.Start,
                HeightRequest = 15,
                MarginBottom = 5
            };
            _disposables.Add(_eventHeaderLabel.Localize("Actions.Event"));

            actionEvents.PackStart(_eventHeaderLabel, false, false, 0);

            _eventImageButton = new ThemedGridButton(
                false,
                Align.Center,
                Align.Center
            )
            {
                HeightRequest = 22,
                Valign = Align.End,
                Halign = Align.Fill,
                Hexpand = true,
                MarginLeft = 5,
                Rounded = true,
                Bordered = true,
            };
            // The handler removal is registered right away as a disposable, so the subscription
            // cannot outlive the view.
            _eventImageButton.ButtonReleaseEvent += EventImageButton_ButtonReleaseEvent;
            _disposables.Add(System.Reactive.Disposables.Disposable.Create(Detach1));

            _optionsPopoverLabel = new Label
            {
                Hexpand = false,
                Vexpand = true,
                Halign = Align.Center,
                Valign = Align.Fill,
                Justify = Justification.Center,
                Xalign = 0.5f,
                Yalign = 0.5f,
                LineWrapMode = Pango.WrapMode.Char
            };
            _disposables.Add(_optionsPopoverLabel.Localize("Actions.SelectEvent"));

            _eventImageButton.ContentGrid.Attach(_optionsPopoverLabel, 0, 0, 1, 1);

            // This first image uses the key for the CurrentEvent value at construction.
            // CurrentEvent_Changed later replaces it with a new instance.
            _actionsEventDisplayImage = new ThemedImage("IconsImages.Actions_Event_" + _viewModel.CurrentEvent + "_216x136");
            // The templates arrange up to three parts, {0} to {2}, on one, two or three lines. The
            // box is capped at 62 by 24 at the extra small font size.
            _actionsEventDisplayLabel = new FixedSizedTextBox
            {
                MaxFontSize = FontSizeVariables.ExtraSmallFontSize,
                WidthRequest = 62,
                MaxWidth = 62,
                HeightRequest = 24, 
                MaxHeight = 24,
                Valign = Align.Start,
                Vexpand = false,
                Halign = Align.Center,
                Hexpand = false,
                Justify = Justification.Center,
                Templates = new []
                {
                    "{0}",
                    "{0} {1}",
                    "{0}" + Environment.NewLine + "{1}",
                    "{0} {1}" + Environment.NewLine + "{2}",
                    "{0}" + Environment.NewLine + "{1} {2}",
                    "{0}" + Environment.NewLine + "{1}" + Environment.NewLine + "{2}"
                },
                Xalign = 0.5f
            };

            _disposables.Add(_eventHeaderLabel);
            _disposables.Add(_eventImageButton);
            _disposables.Add(_actionsEventDisplayLabel);

            _eventDisplayContainer = new Grid();
            // The empty horizontal box covers the full two-column, two-row area under the other
            // cells. The image sits at column 0 row 0, the name below it at row 1, and the button
            // at column 1 row 0.
            _eventDisplayContainer.Attach(new Box(Orientation.Horizontal, 0), 0, 0, 2, 2);
            _eventDisplayContainer.Attach(_actionsEventDisplayImage, 0, 0, 1, 1);
            _eventDisplayContainer.Attach(_actionsEventDisplayLabel, 0, 1, 1, 1);
            _eventDisplayContainer.Attach(_eventImageButton, 1, 0, 1, 1);

            actionEvents.PackStart(_eventDisplayContainer, false, false, 0);

            Add(actionEvents);

            // The popover is built after the button because ThemedPopover is anchored to it, and
            // it is populated only after its grid exists.
            CreateThemedPopover();
            PopulateThemedPopover();
            AttachCssStyleProperties();
        }

        private void PopulateThemedPopover()
        {
            // The index counts only tiles actually attached, so skipped items leave no gaps. With
            // six tiles, indexes 0 to 3 fill row 0, and indexes 4 and 5 go to row 1, columns 0 and
            // 1.
            var index = 0;
            foreach (var vmo in _viewModel.Events)
            {
                var uiElem = _viewLocator.CreateView(vmo.GetType(), vmo) as Widget;
                if (uiElem is null)
                    continue;

                _optionsPopoverGrid.Attach(uiElem, index % 4, index / 4, 1, 1);
                _optionsDisposables.Add(uiElem);
                index++;
            }
        }

        private void AttachCssStyleProperties()
        {
            var cssProperties = new ThemedCssProvider();
            _disposables.Add(cssProperties);
            cssProperties.ThemeWidget(_eventHeaderLabel);
            cssProperties.ThemeWidget(_optionsPopoverLabel);
            // The display label gets the extra small font size class, which matches its
            // MaxFontSize.
            cssProperties.ThemeWidget(_actionsEventDisplayLabel, "velbebex_extra_small_font_size");
        }

        private void CreateThemedPopover()
        {
            _optionsPopoverGrid = new Grid()
            {
                Halign = Align.Fill,
                Hexpand = true,
                Valign = Align.Start,
                Vexpand = false,
                ColumnHomogeneous = true,
                RowHomogeneous = true,
                MarginTop = 8,
                MarginBottom = 8,
                MarginLeft = 8,
                MarginRight = 8,
            };

            // The popover is anchored to the event button and opens below it.
            _popoverContainer = new ThemedPopover(_eventImageButton)
            {
                Position = PositionType.Bottom,
                Child = _optionsPopoverGrid
            };
            _disposables.Add(_popoverContainer);
            _popoverContainer.KeyPressEvent += PopoverContainer_KeyPressEvent;
            _disposables.Add(System.Reactive.Disposables.Disposable.Create(Detach2));
        }

        private void AttachThemedPopover()
        {
            _disposables.Add(_viewModel.AttachMethodUp(() => _viewModel.CurrentEvent, CurrentEvent_Changed));
            // The display label's ContentText is recomputed from GetEventsSelectionViewKey each
            // time CurrentEvent changes. The values passed to the lambda are not used.
            _disposables.Add(_actionsEventDisplayLabel.Localize(
                () => _actionsEventDisplayLabel.ContentText,
                _viewModel,
                new Expression<Func<object>>[] { () => _viewModel.CurrentEvent },
                values => GetEventsSelectionViewKey()));

            // Any change to Events rebuilds every tile, and the matching unsubscribe is registered
            // for disposal.
            _viewModel.Events.CollectionChanged += Events_CollectionChanged;
            _disposables.Add(System.Reactive.Disposables.Disposable.Create(Detach3));
        }

        /// <summary>
        /// Looks up the current event's label and puts the literal characters backslash, open brace
        /// and close brace in front of it.
        /// </summary>
        private string GetEventsSelectionViewKey() => "\\{}" + _localizer.GetString("Actions.Event_" + _viewModel.CurrentEvent + "_Label");

        private void Events_CollectionChanged(object sender, NotifyCollectionChangedEventArgs e)
        {
            ClearThemedPopover();

            PopulateThemedPopover();
        }

        private void ClearThemedPopover()
        {
            // Always removes the first child until the grid is empty, because each removal shifts
            // Children. The grid itself is reused.
            while (_optionsPopoverGrid.Children.Length > 0)
            {
                _optionsPopoverGrid.Remove(_optionsPopoverGrid.Children[0]);
            }

            // Clear disposes the removed tiles and empties the composite. Repopulating is left to
            // the caller.
            _optionsDisposables.Clear();
        }

        /// <summary>
        /// The popover opens when the button is released, and ShowAll makes the popover and its
        /// whole tile grid visible.
        /// </summary>
        private void EventImageButton_ButtonReleaseEvent(object o, ButtonReleaseEventArgs args)
            => _popoverContainer.ShowAll();

        private void CurrentEvent_Changed(string s)
        {
            _eventDisplayContainer.Remove(_actionsEventDisplayImage);

            // The new image is built from _viewModel.CurrentEvent, not from the passed value.
            // Visible is set directly because the image is added after the container is shown, and
            // NoShowAll stops later ShowAll calls from affecting it.
            _actionsEventDisplayImage =
                new ThemedImage(
                    "IconsImages.Actions_Event_" + _viewModel.CurrentEvent + "_216x136",
                    false,
                    54,34
                )
                {
                    Visible = true,
                    NoShowAll = true
                };

            _eventDisplayContainer.Attach(_actionsEventDisplayImage, 0, 0, 1, 1);

            // Any change of CurrentEvent also closes the picker.
            _popoverContainer.Hide();
        }

        private void PopoverContainer_KeyPressEvent(object o, KeyPressEventArgs args)
        {
            var keyVal = args.Event.Key;
            // Returning true marks Return, space and keypad Enter as handled inside the popover,
            // so they go no further. Every other key returns false and passes on.
            args.RetVal = keyVal == Gdk.Key.Return || keyVal == Gdk.Key.space || keyVal == Gdk.Key.KP_Enter;
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                // The main composite is disposed first, which detaches the handlers, and then the
                // tiles are disposed.
                _disposables.Dispose();
                _optionsDisposables.Dispose();
            }

            base.Dispose(disposing);
        }

        /// <summary>
        /// Detach1, Detach2 and Detach3 each undo one handler subscription, and each is registered
        /// with Disposable.Create next to the place where its handler is attached.
        /// </summary>
        private void Detach1()
        {
            _eventImageButton.ButtonReleaseEvent -= EventImageButton_ButtonReleaseEvent;
        }

        private void Detach2()
        {
            _popoverContainer.KeyPressEvent -= PopoverContainer_KeyPressEvent;
        }

        private void Detach3()
        {
            _viewModel.Events.CollectionChanged -= Events_CollectionChanged;
        }
    }
}
