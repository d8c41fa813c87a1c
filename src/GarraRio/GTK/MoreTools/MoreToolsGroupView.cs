/*
 * Shows one titled group of tools as a horizontal box that holds a single SubViewExpander built
 * from the group's Tools and Title. The constructor builds the layout first and only then calls
 * Invalidate on the view model. The expander is owned by this box and disposed with it.
 */
using Velbebex.ViewModels.MoreTools.OptionsPanel;
using Gtk;
using System.Linq;
using System.Reactive.Disposables;
using Velbebex.MVVM.Base;
using GarraRio.GTK.Controls;
using GarraRio.GTK.Helpers.Extensions;

namespace GarraRio.GTK.MoreTools {
	public class MoreToolsGroupView : Gtk.Box {
		readonly MoreToolsGroupViewModel viewModel;
		readonly CompositeDisposable disposables = new CompositeDisposable();
		public MoreToolsGroupView (MoreToolsGroupViewModel vm) : base(Orientation.Horizontal, 0) {
			viewModel = vm;
			BuildLayout();
			viewModel.Invalidate();
		}
		void BuildLayout () {
			this.MarginLeft = 9;
			this.MarginRight = 9;
			this.MarginBottom = 6;
			this.Halign = Gtk.Align.Fill;
			this.Hexpand = true;
			this.Vexpand = true;
			var expander = new SubViewExpander(this.viewModel.Tools.ToArray(), this.viewModel.Title, 2, true, "", new object[0]) {
				 MarginLeft = 0,
				 MarginRight = 0,
				 MarginTop = 0,
				 MarginBottom = 0,
				 Halign = Gtk.Align.Fill,
				 Hexpand = true,
				 Vexpand = true,
				 ColumnSpacing = 8
			};
			// Tools is enumerated twice, once for the array above and once here, so both reads
			// must give the same items for the hide decision to match what was built.
			if (!this.viewModel.Tools.Any()) {
				expander.HideAndDisableShowAll();
			}
			// Registering the expander ties its lifetime to this box's Dispose(true).
			this.disposables.Add(expander);
			this.Add(expander);
		}
		protected override void Dispose (bool disposing) {
			if (disposing) {
				this.disposables.Dispose();
			}
			base.Dispose(disposing);
		}
	}
}
