using System;
using System.Linq;
using Velbebex.Common.Types.Drawing;
using Velbebex.GarraRio.Model.Capture;
using Velbebex.MVVM.Base;
using Velbebex.ViewModels.ConnectDetect;
using Velbebex.ViewModels.Viewports.MainViewportGrid;
using Velbebex.ViewModels.Viewports.UtilityViewports.ConnectDetect;
using Velbebex.ViewModels.Viewports.UtilityViewports.WaveformNavigator;
using Velbebex.ViewModels.WaveformNavigator;

namespace Velbebex.ViewModels.Viewports.UtilityViewports
{
    /// <summary>
    /// The main window's outer grid: the graphs (main viewport grid) on top, and below them the
    /// utility viewports that are open (waveform navigator, connect detect), one row each.
    /// </summary>
    public class UtilityViewportGridViewModel : ViewModelBase
    {
        private readonly CaptureSession _session;
        private ViewportViewModel _navigator;
        private ViewportViewModel _connectDetect;

        public UtilityViewportGridViewModel(CaptureSession session, MainViewportGridViewModel main)
        {
            _session = session;
            Main = main;
            ViewportGrid = new ViewportGridViewModel(true);
            var header = new MainViewportGridHeaderViewModel(new MainViewportGridMemberBodyViewModel(main));
            ViewportGrid.Viewports.Add(new ViewportViewModel(header) { IsDockingEnabled = false });
            Relayout();
        }

        public MainViewportGridViewModel Main { get; }

        public ViewportGridViewModel ViewportGrid { get; }

        public bool IsNavigatorShown => _navigator != null;

        public bool IsConnectDetectShown => _connectDetect != null;

        /// <summary>Shows or hides the waveform navigator row.</summary>
        public void ToggleNavigator()
        {
            if (_navigator != null)
            {
                Remove(ref _navigator);
            }
            else
            {
                var viewer = new ThumbnailViewerViewModel(_session);
                var header = new ThumbnailViewerMemberHeaderViewModel(new ThumbnailViewerMemberBodyViewModel(viewer));
                _navigator = Add(header);
                viewer.RatioChangeRequested += (s, ratio) => SetRowRatio(_navigator, ratio);
            }

            RaisePropertyChanged(nameof(IsNavigatorShown));
        }

        /// <summary>Shows or hides the connect-detect row.</summary>
        public void ToggleConnectDetect()
        {
            if (_connectDetect != null)
            {
                Remove(ref _connectDetect);
            }
            else
            {
                var content = new ConnectDetectViewModel(_session);
                var header = new ConnectDetectMemberHeaderViewModel(new ConnectDetectMemberBodyViewModel(content));
                _connectDetect = Add(header);
                content.RatioChangeRequested += (s, ratio) => SetRowRatio(_connectDetect, ratio);
            }

            RaisePropertyChanged(nameof(IsConnectDetectShown));
        }

        /// <summary>
        /// Adds a utility row for another area's viewport member (the AWG editor, a decoded
        /// table); its close button removes it. Returns the row, for <see cref="CloseUtility"/>.
        /// </summary>
        public ViewportViewModel ShowUtility(MemberHeaderViewModel header)
        {
            var viewport = Add(header);
            header.Closed += (s, e) => CloseUtility(viewport);
            return viewport;
        }

        /// <summary>Removes a row that <see cref="ShowUtility"/> added (nothing when it is gone already).</summary>
        public void CloseUtility(ViewportViewModel viewport)
        {
            if (viewport == null || !ViewportGrid.Viewports.Contains(viewport)) return;
            Remove(ref viewport);
        }

        private ViewportViewModel Add(MemberHeaderViewModel header)
        {
            var viewport = new ViewportViewModel(header);
            header.Closed += (s, e) =>
            {
                if (ReferenceEquals(viewport, _navigator)) ToggleNavigator();
                else if (ReferenceEquals(viewport, _connectDetect)) ToggleConnectDetect();
            };
            ViewportGrid.Viewports.Add(viewport);
            Relayout();
            return viewport;
        }

        private void Remove(ref ViewportViewModel viewport)
        {
            ViewportGrid.Viewports.Remove(viewport);
            viewport.Dispose();
            viewport = null;
            Relayout();
        }

        /// <summary>One column; the graphs take the top 70 %, the utility rows share the rest.</summary>
        private void Relayout()
        {
            int rows = ViewportGrid.Viewports.Count;
            ViewportGrid.SetGrid(1, rows);
            for (int i = 0; i < rows; i++)
            {
                ViewportGrid.Viewports[i].Location = new Point(0, i);
                ViewportGrid.Viewports[i].Span = new Size(1, 1);
            }

            // Set from the last splitter back, so each stays within its neighbours while moving.
            double step = rows > 1 ? 0.3 / (rows - 1) : 0;
            for (int i = rows - 2; i >= 0; i--)
            {
                ViewportGrid.VerticalSplitters[i].AxisRatioValue = 0.7 + step * i;
            }
        }

        /// <summary>
        /// Scales a utility row's share of the height by <paramref name="ratio"/>, the height the
        /// row wants over the height it has now (the graphs keep the rest).
        /// </summary>
        private void SetRowRatio(ViewportViewModel viewport, double ratio)
        {
            int row = ViewportGrid.Viewports.IndexOf(viewport);
            if (row < 1 || ViewportGrid.VerticalSplitters.Count < row) return;
            var splitter = ViewportGrid.VerticalSplitters[row - 1];
            if (!splitter.IsUserSet)
            {
                double share = (splitter.UpperValue - splitter.AxisRatioValue) * ratio;
                splitter.AxisRatioValue = Math.Max(0.1, Math.Min(0.9, splitter.UpperValue - share));
            }
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing) ViewportGrid.Dispose();
            base.Dispose(disposing);
        }
    }
}
