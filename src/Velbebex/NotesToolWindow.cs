/*
 * Keeps a notes document and the window's text buffer in sync in both directions, and places the
 * tool window relative to an anchor widget. Setting Notes moves the PropertyChanged subscription
 * from the old document to the new one and copies its text into the buffer. Document changes are
 * copied to the buffer, and OnBufferChanged copies buffer edits back. An inequality check on each
 * side stops the echo after one round. Setting Pinned shows the window and places it again.
 */
#region Using Directives
using System;
using System.ComponentModel;
using Velbebex.Common.Controls.ToolWindow;
#endregion

namespace Velbebex
{
	internal partial class NotesToolWindow : ToolWindowBase, INotesView, IToolWindow
	{
		public NotesDocument Notes {
			get {
				return notes;
			}
			
			set {
				if (notes != null)
					notes.PropertyChanged -= new PropertyChangedEventHandler (OnNotesPropertyChanged);
				
				notes = value;
				
				notesTextView.Buffer.Text = notes.Text;
				notes.PropertyChanged += new PropertyChangedEventHandler (OnNotesPropertyChanged);
			}
		}
		
		private void OnNotesPropertyChanged (object c, PropertyChangedEventArgs e)
		{
			if (notesTextView.Buffer.Text != notes.Text)
				notesTextView.Buffer.Text = notes.Text;
		}
		
		private void OnBufferChanged (object c, System.EventArgs e)
		{
			if (notes != null)
				if (notes.Text != notesTextView.Buffer.Text)
					notes.Text = notesTextView.Buffer.Text;
		}

        private void UpdatePosition()
        {
            int _x, _y;

            _x = 0;
            _y = 0;

            // The window origin is offset by the anchor's allocation origin, then any negative
            // coordinate is clamped to zero; for example, a window at (10, 5) with an anchor at
            // (-30, 20) gives (-20, 25), which moves to (0, 25).
            parentWindow.GetPosition(out _x, out _y);

            _x += (anchorWidget.Allocation).Left;
            _y += (anchorWidget.Allocation).Top;

            if (_x < 0)
            {
                _x = 0;
            }

            if (_y < 0)
            {
                _y = 0;
            }

            Move(_x, _y);
        }

        void IToolWindow.Hide()
        {
            Hide();
        }

        public bool Minimized
        {
            get
            {
                return minimized;
            }
            set
            {
                minimized = value;
            }
        }
        public bool Pinned
        {
            get
            {
                return pinned;
            }
            set
            {
                pinned = value;
                ShowAll();
                UpdatePosition();
            }
        }
        public event Action MinimiseChanged;
		public System.Drawing.Size SavedSize
		{
			get
			{
				return savedSize;
			}
		}
		public int HeaderHeight
		{
			get
			{
				return headerHeight;
			}
		}

        public void SetDockRectangle(System.Drawing.Rectangle dockRect)
        {
        }
	}
}
