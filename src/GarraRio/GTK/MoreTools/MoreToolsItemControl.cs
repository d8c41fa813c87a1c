/*
 * Base for every tool tile: builds a MoreToolsWidget from the given label and image keys plus a
 * fixed third image key and sizes, and wires its button to the view model's PressButton command.
 */
using Velbebex.ViewModels.MoreTools;
using Gdk;
using Gtk;
using Velbebex.MVVM.Base;
using Velbebex.MVVM.GTK;
using GarraRio.GTK.Controls;

namespace GarraRio.GTK.MoreTools {
	public class MoreToolsItemControl : MoreToolsWidget {
		readonly MoreToolsViewModelBase viewModel;
		public MoreToolsItemControl (MoreToolsViewModelBase vm, string labelResourceId, string imageResourceId) : base(labelResourceId, imageResourceId, "IconsImages.BetaIcon_216x88", 54, 22) {
			viewModel = vm;
			BindCommand();
			vm.Invalidate();
		}
		void BindCommand () {
			// Initial sensitivity comes from CanExecute(null); the attached observer is held in
			// Disposable and released in Dispose.
			this.ThemedButton.Sensitive = this.viewModel.PressButton.CanExecute(null);
			this.Disposable.Add(this.ThemedButton.AttachObserver(this.viewModel.PressButton));
		}
		protected override bool OnButtonReleaseEvent (EventButton evnt) {
			// A left-button release is reported handled without calling the base; other buttons go
			// to the base handler.
			return evnt.Button == 1 || base.OnButtonReleaseEvent(evnt);
		}
		protected override void Dispose (bool disposing) {
			if (disposing) {
				this.Disposable.Dispose();
			}
			base.Dispose(disposing);
		}
	}
}
