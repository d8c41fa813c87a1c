/*
 * A themed image button that shows the close icon and adds CSS for rounded corners and for its own
 * hover and pressed colors. The constructor passes the icon resource to the base, lets the button
 * expand, aligns it to the start, and adds the two style classes that INNER_STYLE targets.
 * PreventShowing lets a caller keep the button hidden: while it is set, OnShown makes the button
 * invisible again and skips the base behavior.
 */
using Gtk;
using Velbebex.MVVM.GTK;
using Velbebex.Services.Themes;
using GarraRio.GTK.Helpers.Extensions;
using Color = Gdk.Color;

namespace GarraRio.GTK.Controls.Themed
{
	public class CloseButton : ThemedImageButton
	{
		private const string CLOSE_PNG_RESOURCE_ID = "IconsImages.close_small_alpha_64x64";

		/// <summary>
		/// Hover takes its colors from the pressed pair, and pressed takes them from the hover
		/// pair, each with foreground and background exchanged; the rules match only widgets that
		/// carry the classes added in the constructor.
		/// </summary>
		private const string INNER_STYLE = """

			@define-color close_button_bg_hover {{ButtonPressedForegroundColor}};
			@define-color close_button_fg_hover {{ButtonPressedBackgroundColor}};
			@define-color close_button_bg_pressed {{ButtonHoverForegroundColor}};
			@define-color close_button_fg_pressed {{ButtonHoverBackgroundColor}};

			.close_button.rounded {
			  border-radius: {{$fullCornerRadius}};
			}

			.ptib_button.close_button:hover {
			  color: @close_button_fg_hover;
			  background-color: @close_button_bg_hover;
			  background-image: none;
			}

			.ptib_button.close_button:active {
			  color: @close_button_fg_pressed;
			  background-color: @close_button_bg_pressed;
			  background-image: none;
			}

			""";

		private bool    preventShowing = false;

		public CloseButton(int   width,
						   int   height,
						   Align gridVerticalAlign   = Align.Center,
						   Align gridHorizontalAlign = Align.Center) : base(CLOSE_PNG_RESOURCE_ID, false, width, height, gridVerticalAlign, gridHorizontalAlign)
		{
			this.Vexpand = true;
			this.Hexpand = true;
			this.Halign  = Align.Start;
			this.Valign  = Align.Center;
			// INNER_STYLE's selectors depend on these classes; without them neither the radius nor
			// the hover and pressed colors apply.
			this.StyleContext.AddClasses(["close_button", "rounded"]);
		}

		public void SetImageState(ThemedIconState state)
		{
			this.ThemedImage.CurrentState = state;
		}

		public bool PreventShowing
		{
			get { return this.preventShowing; }
			set { this.preventShowing = value; }
		}

		protected override void OnShown()
		{
			// The setter only stores the flag, so setting it on a button that is already shown
			// takes effect only at the next OnShown.
			if (this.PreventShowing)
			{
				this.Visible = false;
				return;
			}
			base.OnShown();
		}

		/// <summary>
		/// Appending keeps the base rules first, with these rules after them.
		/// </summary>
		protected override string DefaultCssStyle
			=> base.DefaultCssStyle + INNER_STYLE;


	}
}
