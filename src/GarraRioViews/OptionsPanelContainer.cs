/*
 * Hosts whichever options panel the view model's CurrentOption names, swapping the child view on
 * every change and collapsing to zero width when there is nothing to show. A left-button release
 * anywhere in the main window runs the view model's Close command, unless a popover holds the GTK
 * grab, while releases inside the container are consumed so they never reach that window handler.
 * Opacity is applied through a CSS class whose rule is rebuilt when OptionsPanelOpacity changes,
 * and the right margin follows the panel position preference. Window and preference handlers are
 * removed explicitly in Dispose; the bindings and CSS provider go through the CompositeDisposable.
 */
using System;
using Gtk;
using Velbebex;
using System.Globalization;
using System.Reactive.Disposables;
using Velbebex.MVVM.Base;
using Velbebex.MVVM.Interfaces;
using Velbebex.MVVM.IoC;
using Velbebex.MVVM.ViewLocation;
using Velbebex.Services.Layouts;
using Velbebex.ViewModels.OptionsPanel;
using GarraRio.GTK.Controls;

namespace GarraRioViews
{
    sealed class OptionsPanelContainer : EventBox
    {
        /// <summary>
        /// Null until the first BindViewsToThemes call creates it; later calls reload CSS into this
        /// same provider.
        /// </summary>
        private ThemeCssProvider _disposableThemeWidget;
        private readonly OptionsPanelViewModel _viewModel;
        private readonly CompositeDisposable _disposables = new CompositeDisposable();
        private readonly IViewLocator _viewLocator = VelbebexIoC.Default.Resolve<IViewLocator>();
        private readonly ISynchronizer _synchronizer = VelbebexIoC.Default.Resolve<ISynchronizer>();

        public OptionsPanelContainer(OptionsPanelViewModel viewModel)
        {
            _viewModel = viewModel;

            RegisterEvents();
            AttachEvents();

            _viewModel.Invalidate();
        }

        private void RegisterEvents()
        {
            var mainWindow = _viewLocator.MainView as Window;
            if (mainWindow != null)
            {
                mainWindow.ButtonReleaseEvent += OnWindowButtonReleaseEvent;
            }

            // Must run before the ThemeWidget call below, because it is what creates the provider
            // on the first pass.
            this.BindViewsToThemes();

            _disposableThemeWidget.ThemeWidget(this, "setOpacity", false);
        }

        private void BindViewsToThemes()
        {
            // InvariantCulture keeps the decimal point a dot, e.g. 0.85 rather than "0,85", so the
            // CSS opacity value stays valid in any locale.
            var theme = @"
          .setOpacity {
          opacity: " + _viewModel.OptionsPanelOpacity.ToString(CultureInfo.InvariantCulture) + @";
          }";

            if (_disposableThemeWidget == null)
            {
                _disposableThemeWidget = new ThemeCssProvider(theme, null);
                _disposables.Add(_disposableThemeWidget);
                return;
            }

            _disposableThemeWidget.LoadCss(theme);
        }

        private void AttachEvents()
        {
            _disposables.Add(
                _viewModel.AttachMethodUp(() => _viewModel.CurrentOption, OnCurrentOptionChanged));

            _disposables.Add(
                _viewModel.AttachMethodUp(() => _viewModel.OptionsPanelOpacity, OnOptionsPanelOpacityChanged));

            // The handler is on a shared singleton, so it is removed in Dispose to stop the
            // preferences from keeping this container alive.
            LayoutPreferences.Instance.PanelsPositionChanged += OnPanelsPositionChanged;
        }

        private void OnPanelsPositionChanged(PanelPosition panelPosition)
        {
            ReapplyPanelPosition();
        }

        private void ReapplyPanelPosition()
        {
            // Example: with the Left_Vertical position the right margin is 5; any other position
            // sets it to 0.
            MarginRight = LayoutPreferences.Instance.PanelsPosition == PanelPosition.Left_Vertical ? 5 : 0;
        }

        private void OnWindowButtonReleaseEvent(object o, ButtonReleaseEventArgs args)
        {
            // A release while a popover has the grab belongs to that popover and must not close
            // the panel.
            if (Gtk.Grab.Current is Popover)
                return;

            if (args.Event.Button != 1 /*mouse 1 (left)*/)
                return;

            _viewModel.Close.Execute(null);
        }

        /// <summary>
        /// Returning true marks the release as handled, so clicks inside the panel do not bubble up
        /// to the main window and close it.
        /// </summary>
        protected override bool OnButtonReleaseEvent(Gdk.EventButton eventArgs)
        {
            return true;
        }

        void OnCurrentOptionChanged(ViewModelBase viewModel)
        {
            // The old view is removed and disposed before anything else, so a failed or empty
            // switch never leaves a stale panel showing.
            if (Child != null)
            {
                var child = Child;
                Remove(child);
                child.Dispose();
            }

            if (viewModel == null || viewModel.IsDisposed)
            {
                Hide();
                return;
            }

            try
            {
                Widget body;
                // Unregistered view-model types and views that are not widgets both end in a
                // collapsed, empty container.
                if (_viewLocator.IsRegistered(viewModel.GetType()))
                {
                    body = _viewLocator.CreateView(viewModel.GetType(), viewModel) as Widget;
                    if (body == null)
                    {
                        Hide();
                        return;
                    }
                }
                else
                {
                    Hide();
                    return;
                }

                Add(body);
            }
            catch (Exception ex) when (ex is System.Reflection.TargetInvocationException)
            {
                Hide();

                while (ex.InnerException != null)
                    ex = ex.InnerException;

                // If the innermost cause is an ObjectDisposedException the switch is dropped
                // silently; anything else rethrows the original wrapper.
                if (ex is System.ObjectDisposedException)
                    return;

                throw;
            }

            // Restores the size that Hide zeroed: 210 wide with a 5-pixel bottom margin.
            WidthRequest = 210;
            MarginBottom = 5;

            ReapplyPanelPosition();

            ShowAll();
        }

        /// <summary>
        /// Inside this class, Hide() calls resolve to this method, which collapses the container by
        /// size instead of hiding the widget.
        /// </summary>
        private void Hide()
        {
            WidthRequest = 0;
            Margin = 0;
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                var mainWindow = _viewLocator.MainView as Window;
                if (mainWindow != null)
                {
                    mainWindow.ButtonReleaseEvent -= OnWindowButtonReleaseEvent;
                }

                LayoutPreferences.Instance.PanelsPositionChanged -= OnPanelsPositionChanged;
                _disposables.Dispose();
            }

            base.Dispose(disposing);
        }

        void OnOptionsPanelOpacityChanged(double result)
        {
            // The opacity update is marshalled onto the main thread before the CSS is rebuilt.
            _synchronizer.InvokeOnMainThread(BindViewsToThemes);
        }
    }
}
