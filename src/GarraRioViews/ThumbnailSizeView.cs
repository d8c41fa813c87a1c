/*
 * Shows the thumbnail size setting as a localized, themed caption above a horizontal multi-state
 * row bound to the view model's CurrentSize and AvailableChoices. The constructor creates the
 * widgets, binds the caption, themes it and then calls Invalidate. Dispose releases the label, the
 * row, the binding and the CSS provider held in _disposable.
 */
using GarraRio.GTK.Controls.MultiState;
using GarraRio.GTK.Helpers.Theme;
using Velbebex.MVVM.GTK;
using Gtk;
using System.Reactive.Disposables;
using Velbebex.MVVM.Base;
using Velbebex.ViewModels.WaveformNavigator;

namespace GarraRioViews
{
	/// <summary>
	/// Displays the thumbnail size setting.
	/// </summary>
	internal sealed class ThumbnailSizeView : Grid
	{
		private readonly ThumbnailSizeViewModel _vm;
		private readonly CompositeDisposable _disposable = new CompositeDisposable();
		private Label _label;
		private MultiStateListRow<ThumbnailSizeViewModel> _multiStateListRow;

		public ThumbnailSizeView(ThumbnailSizeViewModel vm)
		{
			_vm = vm;
			Initialize();
			AttachBindings();
			Theme();

			// Runs last, after the widgets and the caption binding exist.
			_vm.Invalidate();
		}

		/// <summary>
		/// Initialize this control.
		/// </summary>
		private void Initialize()
		{
			Valign = Align.Start;

			_label = new Label
			{
				Halign = Align.Start
			};
			_disposable.Add(_label);

            // The row reads the selected size from CurrentSize and its options from
            // AvailableChoices, and lays them out horizontally.
            _multiStateListRow = new MultiStateListRow<ThumbnailSizeViewModel>(
				_vm,
				vm => vm.CurrentSize,
				vm => vm.AvailableChoices,
				null,
				null,
				MultiStateListOrientation.Horizontal,
				null,
				true,
				4,
				-1,
				20,
				true,
				true,
				0)
			{
				MarginTop = 5,
				MarginRight = 5
			};
			_disposable.Add(_multiStateListRow);

			// The caption goes in row 0 and the size choices in row 1 of the same column.
			this.Attach(_label, 0, 0, 1, 1);
			this.Attach(_multiStateListRow, 0, 1, 1, 1);
		}

		/// <summary>
		/// Attach controls to their appropriate methods.
		/// </summary>
		private void AttachBindings()
		{
			_disposable.Add(_label.Localize("CommonTerms.ThumbnailSize"));
		}

		/// <summary>
		/// Apply themes to this widget.
		/// </summary>
		private void Theme()
		{
			var css = new ThemedCssProvider();
			css.ThemeWidget(_label);
			_disposable.Add(css);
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
