/*
 * Adapts a GTK check button to the app's check box, label, button and visibility interfaces by
 * mapping each property onto its GTK counterpart.
 */
using System;

using Gtk;

namespace Velbebex
{
	internal sealed class CheckBoxItem : CheckButton, ICheckBox, ICheckableTextItem, ILabel, IButton, IVisible, IDisposable
	{
		#region Initialisation

		public CheckBoxItem(string text) : base(text)
		{}

		#endregion

		#region ICheckBox Members

		/// <summary>
		/// Forwards to Toggled, which fires whenever Active changes, including when Checked is set
		/// in code.
		/// </summary>
		public event EventHandler CheckChanged
		{
			add
			{
				Toggled += value;
			}
			remove
			{
				Toggled -= value;
			}
		}

		public string Text
		{
			get
			{
				return Label;
			}
			set
			{
				Label = value;
			}
		}

		public bool Checked
		{
			get
			{
				return Active;
			}
			set
			{
				Active = value;
			}
		}

		public bool Enabled
		{
			get
			{
				return Sensitive;
			}
			set
			{
				Sensitive = value;
			}
		}

		private object tag;
		public object Tag
		{
			get
			{
				return tag;
			}
			set
			{
				tag = value;
			}
		}
		/// <summary>
		/// Because the class lists IDisposable itself again, calls through that interface land
		/// here, which destroys the widget before the base disposal runs.
		/// </summary>
		public new void Dispose()
		{
			Destroy();
			base.Dispose();
		}
		bool IVisible.Visible
		{
			get
			{
				return base.Visible;
			}
			set
			{
				base.Visible = value;
			}
		}

		#endregion
	}
}
