/*
 * Builds a split control from a supplied main button inside an event box plus a drop-arrow button,
 * placed side by side in a horizontal box. The checked state shows only as the event box
 * background, and the click events pass on the buttons' press signals.
 */
using System;

using Gtk;

namespace Velbebex
{
	/// <summary>
	/// Provides a toggle button with drop down menu.
	/// </summary>
	public class SplitButton : HBox, IMeasurable, ICheckableTextItem, ILabel, IButton, IVisible, IDisposable
	{
		private EventBox ebMain;
		private Button buttonMain;
		private Button buttonDrop;
		private bool isChecked;
		private object tag;

		/// <summary>
		/// Returns the requested width, which GTK leaves at -1 unless a size was requested.
		/// </summary>
		public int ControlWidth { get { return WidthRequest; } }

		#region Initialisation

		/// <summary>
		/// Creates a toggle button group with main button control and drop button control
		/// </summary>
		/// <param name="toggleButton">Toggle button.</param>
		public SplitButton(Button toggleButton)
			: base()
		{
			// We need an event box to capture notification events (Gtk.Button makes this impossible)
			ebMain = new EventBox();

			buttonMain = toggleButton;
			buttonMain.Relief = ReliefStyle.None;
			buttonMain.CanFocus = false;

			ebMain.Add(buttonMain);

			buttonDrop = new Button(new Image(ImageConverter.GetPixbuf(ImageId.DropDownArrow)));
			buttonDrop.Relief = ReliefStyle.None;
			buttonDrop.CanFocus = false;

			Add(ebMain);
			Add(buttonDrop);

		}

		#endregion

		#region ICheckableTextItem implementations

		public string Text
		{
			get
			{
				return buttonMain.Label;
			}
			set
			{
				buttonMain.Label = value;
			}
		}

		public bool Checked
		{
			get { return isChecked; }
			set
			{

				// When checked, paints a grey built from one constant on all three channels; when
				// unchecked, restores the theme default.
				if (value)
					ebMain.ModifyBg(StateType.Normal, new Gdk.Color((byte)Constants.GetInt(28), (byte)Constants.GetInt(28), (byte)Constants.GetInt(28)));
				else
					ebMain.ModifyBg(StateType.Normal);

				isChecked = value;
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

		public bool Visible
		{
			get
			{
				return base.Visible;
			}
			set
			{
				base.Visible = value;
				// Also sets ChildVisible so the parent container respects the flag when it maps
				// its children.
				ChildVisible = value;
			}
		}

		public object Tag
		{
			get
			{
				return tag;
			}
			private set
			{
				tag = value;
			}
		}


		public event EventHandler DropButtonClick
		{
			add
			{
				// Pressed fires on mouse press, before release, unlike Clicked.
				buttonDrop.Pressed += value;
			}
			remove
			{
				buttonDrop.Pressed -= value;
			}
		}

		public event EventHandler MainButtonClick
		{
			add
			{
				buttonMain.Pressed += value;
			}
			remove
			{
				buttonMain.Pressed -= value;
			}
		}

		#endregion
	}
}
