/*
 * Shows one digital trigger entry in a two-row grid. Row 0 holds an editable entry bound to the
 * view model's BinaryEntry and DeletePoint members, and row 1 holds a small label showing
 * ChannelName. The item's Index is copied from the view model at construction and handed to the
 * entry. Focus-pass requests from the entry are exposed through PassFocusRequested, so a parent
 * can move focus between items.
 */
using System;
using System.Diagnostics.CodeAnalysis;
using System.Reactive.Disposables;
using Gtk;
using GarraRio.GTK.Controls;
using GarraRio.GTK.Helpers.Theme;
using Velbebex.MVVM.Base;
using Velbebex.ViewModels.Triggers.Properties.DigitalTrigger;
using GarraRioViews;

namespace GarraRio.GTK.Triggers.Properties.DigitalTrigger
{
	public class DigitalTriggerEntryItemView : Grid
	{
		private readonly DigitalTriggerEntryItemViewModel _viewModel;
		private readonly CompositeDisposable _disposables = new CompositeDisposable();
		private DigitalTriggerEntryItemEntry<DigitalTriggerEntryItemViewModel> _digitalTriggerEntryItemEntry;
		private Label _digitalTriggerLabel;
	    /// <summary>
	    /// Fixed at construction; the parent grid matches it against
	    /// PassFocusActionEventArgs.ControlIndex to find which item should take focus.
	    /// </summary>
	    internal readonly int Index;

		public DigitalTriggerEntryItemView(DigitalTriggerEntryItemViewModel vm)
		{
			_viewModel = vm;
		    Index = _viewModel.Index;
			InitView();
			MakeBindings();
			_viewModel.Invalidate();
		}

		[SuppressMessage("ReSharper", "CSharpWarnings::CS0618")]
		private void InitView()
		{
			var fixedBox = new FixedBox(true, false)
			              {
				              Hexpand = true,
				              Halign = Align.Fill
			              };
			_disposables.Add(fixedBox);

			_digitalTriggerEntryItemEntry = new DigitalTriggerEntryItemEntry<DigitalTriggerEntryItemViewModel>(_viewModel,vm => vm.BinaryEntry, vm => vm.DeletePoint, Index)
			                                {
				                                HasFrame = true,
												WidthChars = 0,
												HeightRequest = 22
			                                };
			_disposables.Add(_digitalTriggerEntryItemEntry);

			_digitalTriggerLabel = new Label
			                       {
				                       Valign = Align.Center,
				                       Halign = Align.Center,
				                       WidthChars = 2
			                       };

			fixedBox.Add(_digitalTriggerEntryItemEntry);
			Attach(fixedBox, 0, 0, 1, 1);
			Attach(_digitalTriggerLabel, 0, 1, 1, 1);
			SetThemes();
			ShowAll();
		}

		[SuppressMessage("ReSharper", "CSharpWarnings::CS0618")]
		private void SetThemes()
		{
			var themer = new ThemedCssProvider();
			_disposables.Add(themer);

			themer.ThemeWidget(_digitalTriggerLabel, new[] { "velbebex_extra_small_font_size", "title_label_colour" });
		}

		[SuppressMessage("ReSharper", "CSharpWarnings::CS0618")]
		private void MakeBindings()
		{
			// The label text follows ChannelName through UpdateControlLabel for as long as the
			// binding stays in _disposables.
			_disposables.Add(_viewModel.AttachMethodUp(() => _viewModel.ChannelName, UpdateControlLabel));
		}

		/// <summary>
		/// Forwards subscriptions straight to the inner entry's FocusPassRequested, so it only
		/// works after InitView has created that entry.
		/// </summary>
		internal event PassFocusActionHandler PassFocusRequested
		{
			add =>  _digitalTriggerEntryItemEntry.FocusPassRequested += value;
			remove =>  _digitalTriggerEntryItemEntry.FocusPassRequested -= value;
		}

		protected override void Dispose(bool disposing)
		{
			if (disposing) _disposables.Dispose();
			base.Dispose(disposing);
		}

		public void GiveFocus(bool deleteEntry)
		{
			// The inner entry does the focus handling, including acting on the delete flag.
			_digitalTriggerEntryItemEntry.GiveFocus(deleteEntry);
		}

		[SuppressMessage("ReSharper", "CSharpWarnings::CS0618")]
		private void UpdateControlLabel(string labelText)
		{
			_digitalTriggerLabel.Text = labelText;
		}
	}
}
