/*
 * Lays out one advanced option as a titled block: an EventBox holding a single grid, with a title
 * row above a horizontal container for the option's own control. The view model picks the title
 * row at construction. With the info icon visible it is a fixed-size text box plus a context help
 * button; otherwise it is a plain label. Subclasses build their control and pass it to the public
 * Add, which places it in that container rather than in the EventBox itself. Disposables created
 * for the title row are collected and released together in Dispose.
 */
using Velbebex.MVVM.ExceptionManager;
using Velbebex.MVVM.Interfaces;
using Velbebex.MVVM.IoC;
using Velbebex.MVVM.GTK;
using Velbebex.ViewModels.SerialDecoding.Wizard.Configuration.AdvancedOptions;
using Velbebex.Services.Localization;
using Gtk;
using Velbebex.Interfaces.IoC;
using Velbebex.Helpers.IoC;
using System.Reactive.Disposables;
using GarraRio.GTK.Helpers.Theme;
using GarraRio.GTK.Controls;
using System;
using GarraRio.GTK.Controls.Themed;
using GarraRioViews;

namespace GarraRio.GTK.SerialDecoding.Wizard.Configuration.AdvancedOptions
{
    /// <summary>
    /// Base class for an advanced option view: a themed title, optionally with an info button, above a container
    /// holding the option's control.
    /// </summary>
    public abstract class AdvancedOptionViewBase : EventBox
    {
        private readonly AdvancedOptionViewModelBase _viewModel;
        private Label _titleLabel;
        private Box _childContainerBox;
        /// <summary>
        /// Tracks the one mounted child so Remove and ContentBody can compare against it and return
        /// it; it is null before the first Add and after a matching Remove.
        /// </summary>
        private Widget _currentChild;
        private ContextHelpButton _contextHelpButton;
        private FixedSizedTextBox _titleTextBox;

        private readonly CompositeDisposable _disposables = new CompositeDisposable();
        protected AdvancedOptionViewBase(AdvancedOptionViewModelBase vm)
        {
            _viewModel = vm;
            InitializeComponents();
        }

        private void InitializeComponents()
        {
            Valign = Align.Start;
            Hexpand = true;
            Vexpand = false;

            Grid titleGrid = new Grid();

            // The label is created in both branches but attached to the grid only when the info
            // icon is hidden; ThemeLabel styles it either way.
            _titleLabel = new Label(_viewModel.DisplayName) { Halign = Align.Start, Hexpand = true, Valign = Align.End, HeightRequest = 15 };

            _childContainerBox = new Box(Orientation.Horizontal, 0) { HeightRequest = 22 };

            if (_viewModel.IsInfoIconVisible)
            {
                _titleTextBox = new GarraRio.GTK.Controls.FixedSizedTextBox()
                {
                    ContentText = _viewModel.DisplayName,
                    Halign = Align.Start,
                    Hexpand = false,
                    Valign = Align.Center,
                    Vexpand = false,
                    MaxHeight = 15,
                    MaxWidth = 100,
                    MinFontSize = FontSizeVariables.DefaultFontSize,
                    MaxFontSize = FontSizeVariables.DefaultFontSize,
                    Ellipsize = Pango.EllipsizeMode.None,
                    CropText = true,
                };
                _disposables.Add(_titleTextBox);

                // The help button is keyed by the view model's InfoIconResourceId, and like the
                // text box it is registered in _disposables so Dispose releases it.
                _contextHelpButton = new ContextHelpButton(_viewModel.InfoIconResourceId, "IconsImages.General_InfoButton_alpha_40x40", "");
                _disposables.Add(_contextHelpButton);

                HBox hbox = new HBox();
                hbox.PackStart(_titleTextBox, false, false, 0);
                hbox.PackStart(_contextHelpButton, false, false, 8);
                titleGrid.Attach(hbox, 0, 0, 1, 1);

                titleGrid.Attach(_childContainerBox, 0, 1, 1, 1);
            }
            else
            {
                titleGrid.Attach(_titleLabel, 0, 0, 1, 1);
                titleGrid.Attach(_childContainerBox, 0, 1, 1, 1);
            }

            // base.Add is required here: inside this class a bare Add resolves to the public Add
            // below, which would put the grid into _childContainerBox, a widget the grid itself
            // contains.
            base.Add(titleGrid);

            ThemeLabel();

            this.ShowAll();
        }

        private void ThemeLabel()
        {
            var tcssp = new ThemedCssProvider();
            _disposables.Add(tcssp);
            tcssp.ThemeWidget(_titleLabel);
        }

        /// <summary> Mounts a child view into the child container. </summary>
        public void Add(Widget widget)
        {
            // Only the reference is replaced and an earlier child stays in the box, so after two
            // Adds only the latest can be taken out through Remove or ContentBody.
            _currentChild = widget;
            _childContainerBox.Add(_currentChild);
        }

        /// <summary> Removes the child view from the child container if it matches the given widget. </summary>
        public void Remove(Widget widget)
        {
            // Only the widget last passed to Add is removed; passing any other widget leaves the
            // container unchanged.
            if (_currentChild.Equals(widget))
            {
                _childContainerBox.Remove(_currentChild);
                _currentChild = null;
            }
        }

        /// <summary>
        /// Forwards to ContentBody so both property names share one set of add and remove rules.
        /// </summary>
        public Widget Child
        {
            get => ContentBody;
            set => ContentBody = value;
        }

        public Widget ContentBody
        {
            get => _currentChild;
            set
            {
                // Assigning null removes the current child; any other value is mounted through
                // Add.
                if (value != null)
                {
                    Add(value);
                }
                else
                {
                    Remove(_currentChild);
                }
            }
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                // Releases the title text box, help button and CSS provider registered during
                // construction.
                _disposables.Dispose();
            }

            base.Dispose(disposing);
        }
    }
}
