/*
 * Adapts a GTK radio button to the app's checkable text, label, button and visibility interfaces
 * by mapping each property onto its GTK counterpart.
 */
using System;

using Gtk;

namespace Velbebex {
	internal sealed class RadioBoxItem : RadioButton, ICheckableTextItem, ILabel, IButton, IVisible, IDisposable {
		#region Initialisation

		/// <summary>
		/// Passing an existing button joins its group, so checking this item unchecks the others.
		/// </summary>
		public RadioBoxItem(RadioButton button, string label) : base(button, label) 
		{}
		#endregion

		#region ICheckableTextItem Members

		public string Text {
			get {
				return Label;
			}
			set {
				Label = value;
			}
		}

		public bool Checked {
			get {
				return Active;
			}
			set {
				Active = value;
			}
		}

		public bool Enabled {
			get {
				return Sensitive;
			}
			set {
				Sensitive = value;
			}
		}

		private object tag;
		public object Tag {
			get {
				return tag;
			}
			set {
				tag = value;
			}
		}
		bool IVisible.Visible {
			get {
				return base.Visible;
			}
			set {
				base.Visible = value;
			}
		}

		#endregion
	}
}
