using Velbebex.ViewModels.MoreTools.Toolbar;
using System;
using GarraRio.GTK.Controls;

namespace GarraRio.GTK.MoreTools {
	/// <summary>
	/// Tile that opens the "more tools" panel. It calls ShowPanel directly instead of binding a
	/// command.
	/// </summary>
	public class MoreToolsToolbarView : MoreToolsWidget {
		readonly MoreToolsToolbarViewModel viewModel;
		public MoreToolsToolbarView (MoreToolsToolbarViewModel vm) : base("Toolbars.MoreTools.Label", "IconsImages.MoreTools_More_alpha_216x88", "IconsImages.BetaIcon_216x88", 54, 22) {
			this.viewModel = vm ?? throw new ArgumentNullException(nameof(vm));
		}
		/// <summary>
		/// Subscribing after base.InitializeComponents ensures that ThemedButton exists.
		/// </summary>
		protected override void InitializeComponents () {
			base.InitializeComponents();
			this.ThemedButton.Clicked += this.OnThemedButtonClicked;
		}
		/// <summary>
		/// The left-button release that opened the panel stops here, so the main window does not
		/// take it as a click outside the panel and close it again.
		/// </summary>
		protected override bool OnButtonReleaseEvent (Gdk.EventButton evnt) {
			return evnt.Button == 1 || base.OnButtonReleaseEvent(evnt);
		}
		void OnThemedButtonClicked (object sender, EventArgs e) {
			this.viewModel.ShowPanel.Execute(null);
		}
		protected override void Dispose (bool disposing) {
			if (disposing) {
				// The handler is detached so the button no longer holds a reference to this view.
				this.ThemedButton.Clicked -= this.OnThemedButtonClicked;
			}
			base.Dispose(disposing);
		}
	}
}
