using GarraRio.GTK.Controls.Themed;
using Velbebex.MVVM.GTK;
using Velbebex.MVVM.GTK.Binding;
using Gtk;
using System.Reactive.Disposables;
using Velbebex.MVVM.Base;
using Velbebex.ViewModels.WaveformNavigator;
using GarraRio.GTK.Helpers.Definitions;
using GarraRio.GTK.Helpers.Theme;
 

namespace GarraRio.GTK.WaveformNavigator
{
	/// <summary>
	/// Displays the Play/PlayBack buttons.
	/// </summary>
	public class CapturePlaybackView : Grid
	{
		/// <summary>
		/// Only the constructor guards against a null view model; the bindings and Dispose use it
		/// without a check.
		/// </summary>
		private readonly CapturePlaybackViewModel _vm;
		private readonly CompositeDisposable _disposable = new CompositeDisposable();

		private Label _label;
		private Button _btnBeginning;
		private Button _btnPlay;
		private Button _btnPlayBack;
		private Button _btnPause;
		private Button _btnEnd;
		private Button _btnPausePB;
		private Grid _grid;

		/// <summary>
		/// Order matters: widgets must exist before bindings attach to them, and Invalidate comes
		/// last so that current view model values reach controls that are already bound.
		/// </summary>
		public CapturePlaybackView(CapturePlaybackViewModel vm)
		{
			_vm = vm;
			Initialize();
			AttachBindings();
			Theme();
			vm?.Invalidate();
		}

		private void Initialize()
		{
			Hexpand = true;
			Halign = Align.Fill;
			MarginTop = 15;
			ColumnHomogeneous = true;

			_label = new Label
			{
				Halign = Align.Start,
				Hexpand = true,
				Valign = Align.End,
				HeightRequest = 15
			};

			_grid = new Grid
			{
				ColumnHomogeneous = true,
				Halign = Align.Fill,
				Valign = Align.Start,
				Vexpand = false,
				MarginTop = 5
			};

			// The two pause buttons are separate widgets so that one pause can sit in each
			// toggling slot at the same time. Both are bound to the same Pause command.
			_btnBeginning = InitButton("IconsImages.Playback_Beginning-128x128");
			_btnPlay = InitButton("IconsImages.Playback_Play-128x128");
			_btnPause = InitButton("IconsImages.Playback_Pause-128x128");
			_btnPlayBack = InitButton("IconsImages.Playback_PlayBack-128x128");
			_btnPausePB = InitButton("IconsImages.Playback_Pause-128x128");
			_btnEnd = InitButton("IconsImages.Playback_End-128x128");

			// These are starting positions only. InitPlayButton and InitPlaybackButton run at the
			// end of Initialize and move the buttons: play or pause ends in column 2, and playback
			// or its pause ends in column 1.
			_grid.Attach(_btnBeginning, 0, 0, 1, 1);
			_grid.Attach(_btnPlay, 1, 0, 1, 1);
			_grid.Attach(_btnPlayBack, 2, 0, 1, 1);
			_grid.Attach(_btnEnd, 3, 0, 1, 1);

			this.Attach(_label, 0, 0, 1, 1);
			this.Attach(_grid, 0, 1, 1, 1);

			_disposable.Add(_label);
			_disposable.Add(_grid);

			// These must run after the attaches above, because each one removes both candidates
			// before attaching the one the view model currently asks for.
			InitPlayButton();
			InitPlaybackButton();
		}

		private Button InitButton(string res)
		{
			// The same Height value is passed for both dimensions, so every playback icon is
			// square.
			var button = new ThemedImageButton(
				res,
				false,
				Dimensions.ImageButtonSize.Height,
				Dimensions.ImageButtonSize.Height,
				Align.Center,
				Align.Center,
				null)
			{
				Rounded = true
			};
			_disposable.Add(button);
			return button;
		}

		/// <summary>
		/// Attach to ViewModel.
		/// </summary>
		private void AttachBindings()
		{
			_disposable.Add(_label.Localize("CommonTerms.CapturePlayback"));

			// Each visibility change rebuilds its slot. The lambda ignores the pushed value and
			// re-reads the property inside the Init method.
			_disposable.Add(_vm.AttachMethodUp(() => _vm.IsPlayButtonVisible, a => InitPlayButton()));
			_disposable.Add(_vm.AttachMethodUp(() => _vm.IsPlayBackButtonVisible, a => InitPlaybackButton()));
			// Availability greys out the whole panel, label included, rather than individual
			// buttons.
			_disposable.Add(_vm.AttachMethodUp(() => _vm.IsAvailable, a => Sensitive = a));

			// Visibility follows IsFeatureEnabled, so the panel is hidden entirely when the
			// feature is off.
			_disposable.Add(this.AttachPropertyUp(_vm, () => Visible, () => _vm.IsFeatureEnabled));

			_disposable.Add(_btnBeginning.AttachObserver(_vm.Beginning));
			_disposable.Add(_btnPlay.AttachObserver(_vm.Play));
			_disposable.Add(_btnPause.AttachObserver(_vm.Pause));
			_disposable.Add(_btnPlayBack.AttachObserver(_vm.PlayBack));
			_disposable.Add(_btnPausePB.AttachObserver(_vm.Pause));
			_disposable.Add(_btnEnd.AttachObserver(_vm.End));
		}

		/// <summary>
		/// Displays the play button when the Play button is visible. When the play button is
		/// not visible the pause button is displayed instead.
		/// </summary>
		private void InitPlayButton()
		{
			// Removing both candidates first keeps the slot to a single button. Calling Remove for
			// a widget that is not a child is tolerated here, because the first call sees one
			// button unattached.
			_grid.Remove(_btnPlay);
			_grid.Remove(_btnPause);

			_grid.Attach(_vm.IsPlayButtonVisible ? _btnPlay : _btnPause, 2, 0, 1, 1);
		}

		/// <summary>
		/// Displays the playback button when the PlayBack button is visible. When the playback button
		/// is not visible the pause button is displayed instead.
		/// </summary>
		private void InitPlaybackButton()
		{
			// This swaps the same way as InitPlayButton, but for the reverse-playback slot in
			// column 1.
			_grid.Remove(_btnPlayBack);
			_grid.Remove(_btnPausePB);

			_grid.Attach(_vm.IsPlayBackButtonVisible ? _btnPlayBack : _btnPausePB, 1, 0, 1, 1);
		}

		/// <summary>
		/// Style this control.
		/// </summary>
		private void Theme()
		{
			var provider = new ThemedCssProvider();
			provider.ThemeWidget(_label);
			_disposable.Add(provider);
		}

		/// <summary>
		/// Pauses playback before this control is disposed.
		/// </summary>
		protected override void Dispose(bool disposing)
		{
			// Playback is paused only on the disposing path, not from the finalizer.
			if (disposing)
			{
				_vm.Pause.Execute(null);
				_disposable.Dispose();
			}
			base.Dispose(disposing);
		}
	}

}
