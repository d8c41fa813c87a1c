/*
 * Builds a toolbar widget holding one playback toggle button, whose Running and Stopped captions
 * are localized labels styled from a CSS template. The view model's Toggle action is handed to the
 * button, and a binding keeps the button's Active state in step with IsRunning. The constructor
 * runs InitView, then MakeBindings, then the model's Invalidate. Each button, themer and binding
 * goes into one CompositeDisposable, which is released in Dispose.
 */
using System.Collections.Generic;
using System.Diagnostics.CodeAnalysis;
using System.Reactive.Disposables;
using Gdk;
using Gtk;
using GarraRio.GTK.Controls;
using GarraRio.GTK.Helpers.Theme;
using Velbebex.MVVM.GTK;
using Velbebex.MVVM.GTK.Binding;
using Velbebex.ViewModels.Toolbars;
using GarraRioViews;

namespace GarraRio.GTK.Toolbars
{
	public class CapturePlaybackToolbarView : EventBox
	{
		private PlaybackButton _playBackButton;
		private Label _runningLabel;
		private Label _stoppedLabel;
		private readonly CapturePlaybackToolbarViewModel _viewModel;
		/// <summary>
		/// Owns the button, the CSS provider and the bindings, so disposing it tears them all down
		/// together.
		/// </summary>
		private readonly CompositeDisposable _disposables = new CompositeDisposable();

		public CapturePlaybackToolbarView(CapturePlaybackToolbarViewModel vm)
		{
			_viewModel = vm;
			InitView();
			MakeBindings();
			vm.Invalidate();
		}

		private void InitView()
		{
			_runningLabel = new Label("Running");
			_stoppedLabel = new Label("Stopped");

			_playBackButton = new PlaybackButton(_runningLabel, _stoppedLabel, _viewModel.Toggle);
			_disposables.Add(_playBackButton);

			//Added because the border in gtk dark is 2 width not 1 (gtk 3.18)
			if (GtkVersion.GetCurrentGtkVersion() < new GtkVersion(3, 18))
				_playBackButton.WidthRequest = 138 + 1;
			else
				_playBackButton.WidthRequest = 138;

			Add(_playBackButton);
			SetThemes();
		}

		[SuppressMessage("ReSharper", "CSharpWarnings::CS0618")]
		private void SetThemes()
		{
			var variableSubstitutionEngine = new VariableSubstitutionEngine();
			// Resolves the {{$disabled}} placeholder in Format to a pseudo-class name, using one
			// mapping tied to GTK 3.18 ("insensitive") and one with no version ("disabled").
			variableSubstitutionEngine.Define("disabled", new List<VariableMapping>
			                                              {
				                                              new VariableMapping(new GtkVersion(3, 18), "insensitive"),
				                                              new VariableMapping(null, "disabled")
			                                              });

			var themer = new ThemeCssProvider(Format, variableSubstitutionEngine);
			themer.ThemeWidget(_runningLabel, new[] { "cpt_running_text" });
			themer.ThemeWidget(_stoppedLabel, new[] { "cpt_stopped_text" });

			_disposables.Add(themer);
		}

		private static string Format =>
			@"

.cpt_running_text {
  color: {{RunningFrameColor}};
  font-size: {{$mediumFont}};
}

.cpt_stopped_text {
  color: {{StoppedFrameColor}};
  font-size: {{$mediumFont}};
}

.cpt_running_text:{{$disabled}},
.cpt_stopped_text:{{$disabled}} {
  color: {{MultiStateDisabledForegroundColor}}
}
";

		private void MakeBindings()
		{
			_disposables.Add(_runningLabel.Localize("CommonTerms.Running"));
			_disposables.Add(_stoppedLabel.Localize("CommonTerms.Stopped"));
			// The setter lambda ignores its argument and reads IsRunning straight from the view
			// model, so Active mirrors the model's value.
			_disposables.Add(_playBackButton.AttachMethodUp<bool>(_viewModel, () => _viewModel.IsRunning, b2=>_playBackButton.Active = _viewModel.IsRunning));
		}

		/// <summary>
		/// Returning true marks every button release on this event box as handled, so GTK does not
		/// pass it on to parent widgets.
		/// </summary>
		protected override bool OnButtonReleaseEvent(EventButton evnt)
		{
			return true;
		}

		protected override void Dispose(bool disposing)
		{
			if (disposing) _disposables.Dispose();
			base.Dispose(disposing);
		}
	}
}
