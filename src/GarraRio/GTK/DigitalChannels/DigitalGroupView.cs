/*
 * Shows one virtual channel as a small tile, with an icon and the channel name inside an
 * UpDownGroup. Releasing a mouse button over the icon or name runs the view model's
 * OpenOptionsPanelCommand. The tile's sensitivity follows that command's CanExecute through its
 * CanExecuteChanged event. The title text follows VirtualChannelName through a binding. Event
 * handlers and bindings are undone through one CompositeDisposable when the view is disposed.
 */
using System;
using System.Linq.Expressions;
using System.Reactive.Disposables;
using Gdk;
using Gtk;
using Velbebex.MVVM.Base;
using Velbebex.MVVM.GTK;
using Velbebex.MVVM.GTK.Binding;
using Velbebex.ViewModels.DigitalChannels;
using GarraRio.GTK.Controls;
using GarraRio.GTK.Controls.Themed;
using GarraRio.GTK.Helpers.Definitions;
using GarraRio.GTK.Helpers.Extensions;
using GarraRio.GTK.Interfaces;
using GarraRioViews;

namespace GarraRio.GTK.DigitalChannels
{
    public class DigitalGroupView : EventBox, IVirtualChannelView
    {
        private readonly DigitalGroupViewModel _viewModel;
        public DigitalGroupView(DigitalGroupViewModel viewModel)
        {
            _viewModel = viewModel;
            // Copied once at construction; the property has no setter, so later changes to the
            // view model's index are not reflected here.
            ChannelIndex = viewModel.ChannelIndex;
            CreateGui();
            AddBindings();
            _viewModel.Invalidate();
        }

        public int ChannelIndex { get; }

        #region Private methods

        private void CreateGui()
        {
            Margin = 0;
            // Set before the title box is created, because the title's width is derived from this
            // value as WidthRequest minus 16.
            WidthRequest = UpDownGroupDimensions.NormalWidth;

            var iconImage = new ThemedImage(_viewModel.IconResourceId, 16, 16)
            {
                MarginLeft = 5
            };
            _disposables.Add(iconImage);

            _channelTitleText = new FixedSizedTextBox
            {
                Valign = Align.Center,
                Halign = Align.Fill,
                Hexpand = false,
                Vexpand = false,
                WidthRequest = WidthRequest - 16,
                Ellipsize = Pango.EllipsizeMode.Middle,
                CropText = true,
                MaxFontSize = FontSizeVariables.FixedTextMaxFontSize,
                MarginLeft = 8
            };
            _disposables.Add(_channelTitleText);

            Grid contentGrid = new Grid
            {
                Halign = Align.Fill,
                Valign = Align.Center
            };
            contentGrid.Attach(iconImage, 0, 0, 1, 1);
            contentGrid.Attach(_channelTitleText, 1, 0, 1, 1);

            var eventBox = new EventBox();
            eventBox.Add(contentGrid);
            eventBox.ButtonReleaseEvent += OnButtonReleaseEvent;
            // Unhooks the click handler when _disposables is disposed, so the inner event box no
            // longer calls into this view.
            _disposables.Add(Disposable.Create(() =>
                {
                    eventBox.ButtonReleaseEvent -= OnButtonReleaseEvent;
                }));

            _upDownGroup = new UpDownGroup(eventBox, false, false, 25, false, true)
            {
                Halign = Align.Fill,
                HeightRequest = UpDownGroupDimensions.SmallHeight
            };
            _disposables.Add(_upDownGroup);

            base.Add(_upDownGroup);
            ShowAll();
        }

        /// <summary>
        /// Runs for any mouse button released over the inner event box, and executes the command
        /// with a null parameter.
        /// </summary>
        private void OnButtonReleaseEvent(object o, ButtonReleaseEventArgs args)
        {
            _viewModel.OpenOptionsPanelCommand.Execute(null);
        }

        private void AddBindings()
        {
            _disposables.Add(_viewModel.AttachMethodUp(() => _viewModel.VirtualChannelName, SetChannelTitleText));

            _viewModel.OpenOptionsPanelCommand.CanExecuteChanged += OnExecuteChanged;
            _disposables.Add(Disposable.Create(RemoveSpecificBindings));
        }

        private void OnExecuteChanged(object s, EventArgs a)
        {
            // Re-reads CanExecute each time the command signals a change, so the whole UpDownGroup
            // is greyed out while the command cannot run.
            _upDownGroup.Sensitive = _viewModel.OpenOptionsPanelCommand.CanExecute(null);
        }

        private void SetChannelTitleText(string a)
        {
            _channelTitleText.ContentText = a;
        }

        #region Overridden methods

        /// <summary>
        /// Returning true for the primary button stops GTK from propagating the release further;
        /// other buttons fall through to the base handling.
        /// </summary>
        protected override bool OnButtonReleaseEvent(EventButton evnt)
        {
            return evnt.Button == 1 || base.OnButtonReleaseEvent(evnt);
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing) _disposables.Dispose();
            base.Dispose(disposing);
        }

        #endregion

        /// <summary>
        /// Registered as a disposable in AddBindings, so the CanExecuteChanged subscription ends
        /// together with the other bindings.
        /// </summary>
        private void RemoveSpecificBindings()
        {
            _viewModel.OpenOptionsPanelCommand.CanExecuteChanged -= OnExecuteChanged;
        }

        #endregion

        #region Fields
        private readonly CompositeDisposable _disposables = new CompositeDisposable();
        private          UpDownGroup         _upDownGroup;
        private          FixedSizedTextBox    _channelTitleText;
        #endregion

    }
}
