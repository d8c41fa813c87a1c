using System;
using System.Collections.ObjectModel;
using System.Linq;
using System.Windows.Input;
using Velbebex.Common.Types.Drawing;
using Velbebex.Common.Types.Views;
using Velbebex.MVVM.Base;
using Velbebex.MVVM.Commands;

namespace Velbebex.ViewModels.Viewports
{
    /// <summary>
    /// One viewport of a grid: the members (header tabs with their bodies) it holds, its cell
    /// (<see cref="Location"/>, column and row) and <see cref="Span"/> (columns and rows).
    /// </summary>
    public class ViewportViewModel : ViewModelBase
    {
        private Point _location;
        private Size _span = new Size(1, 1);
        private GlyphShape _glyphShape;
        private bool _isDockingEnabled = true;
        private bool _isSquare;
        private object _hoverPosition;

        public ViewportViewModel(params MemberHeaderViewModel[] members)
        {
            foreach (var m in members) MemberHeaders.Add(m);
            DockCommand = new RelayCommand(o => DockRequested?.Invoke(this, o as DockingRequest));
            HoverCommand = new RelayCommand(o => HoverPosition = o);
        }

        /// <summary>Raised when a member is dropped on this viewport's docking glyphs.</summary>
        public event EventHandler<DockingRequest> DockRequested;

        public ObservableCollection<MemberHeaderViewModel> MemberHeaders { get; } = new ObservableCollection<MemberHeaderViewModel>();

        /// <summary>The first visible member, shown when the viewport is selected.</summary>
        public MemberHeaderViewModel MainMember => MemberHeaders.FirstOrDefault(m => m.IsVisible) ?? MemberHeaders.FirstOrDefault();

        public Point Location
        {
            get => _location;
            set => SetProperty(ref _location, value);
        }

        public Size Span
        {
            get => _span;
            set => SetProperty(ref _span, value);
        }

        public GlyphShape GlyphShape
        {
            get => _glyphShape;
            set => SetProperty(ref _glyphShape, value);
        }

        public bool IsDockingEnabled
        {
            get => _isDockingEnabled;
            set => SetProperty(ref _isDockingEnabled, value);
        }

        /// <summary>Whether the viewport keeps a square shape.</summary>
        public bool IsSquare
        {
            get => _isSquare;
            set => SetProperty(ref _isSquare, value);
        }

        /// <summary>Where a dragged member last hovered over the glyphs.</summary>
        public object HoverPosition
        {
            get => _hoverPosition;
            private set => SetProperty(ref _hoverPosition, value);
        }

        /// <summary>Takes a <see cref="DockingRequest"/>.</summary>
        public ICommand DockCommand { get; }

        /// <summary>Takes the hover position.</summary>
        public ICommand HoverCommand { get; }

        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                foreach (var m in MemberHeaders)
                {
                    m.Body.Dispose();
                    m.Dispose();
                }
            }

            base.Dispose(disposing);
        }
    }
}
