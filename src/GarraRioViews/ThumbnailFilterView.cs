using GarraRio.GTK.Controls;
using GarraRio.GTK.Helpers.Theme;
using Velbebex.MVVM.GTK;
using Gtk;
using System.Reactive.Disposables;
using Velbebex.MVVM.Base;
using Velbebex.ViewModels.WaveformNavigator;

namespace GarraRioViews
{
	/// <summary>
	/// Displays the thumbnail filter option, together with its associated list box.
	/// </summary>
	internal sealed class ThumbnailFilterView : Grid
	{
		private readonly ThumbnailFilterViewModel _vm;
		private readonly CompositeDisposable _disposable = new CompositeDisposable();

		private Label _label;
		private AutoCompleteListBox _listBox;

		public ThumbnailFilterView(ThumbnailFilterViewModel vm)
		{
			_vm = vm;
			Initialize();
			AttachBindings();
			Theme();
			_vm.Invalidate();
		}

		/// <summary>
		/// Initialize this control.
		/// </summary>
		private void Initialize()
		{
			Valign = Align.Start;
			// Here HeightRequest sets only a minimum. The label's 15-pixel top margin and the list
			// box below still add to the final height.
			HeightRequest = 22;

			_label = new Label
			{
				MarginTop = 15,
				HeightRequest = 15,
				Halign = Align.Start
			};
			_disposable.Add(_label);

            // The view model is the list box's data source, and the four flags turn its optional
            // behaviours off.
            _listBox = new AutoCompleteListBox(_vm, false, false, false, false)
			{
				Halign = Align.Fill,
				HeightRequest = 22,
				MarginTop = 5,
				WidthRequest = 192,
				MarginRight = 5
			};
			_disposable.Add(_listBox);

			this.Attach(_label, 0, 0, 1, 1);
			this.Attach(_listBox, 0, 1, 1, 1);
		}

		/// <summary>
		/// Apply styles to this control.
		/// </summary>
		private void Theme()
		{
			var css = new ThemedCssProvider();
			css.ThemeWidget(_label);
			_disposable.Add(css);
		}

		/// <summary>
		/// Attach controls to their appropriate methods.
		/// </summary>
		private void AttachBindings()
		{
			_disposable.Add(_label.Localize("CommonTerms.ShowThumbnails"));
			// Only the list box is desensitised, so the label stays at normal contrast when the
			// filter is unavailable.
			_disposable.Add(_vm.AttachMethodUp(() => _vm.IsAvailable, a => _listBox.Sensitive = a));
		}

		/// <summary>
		/// Protected due to MSDN override documentation.
		/// </summary>
		protected override void Dispose(bool disposing)
		{
			if (disposing)
			{
				_disposable.Dispose();
			}
			base.Dispose(disposing);
		}
	}
}
