/*
 * Lays out the digital trigger entry items eight per row under a localized title, creating each
 * item's widget through the shared view locator. Whenever the item collection changes, the whole
 * grid is cleared and rebuilt rather than patched. Focus-pass requests raised by items are routed
 * to the sibling whose Index matches the requested one. Per-item resources live in _disposables
 * and are emptied on each rebuild, while the title, grid, themer and collection subscription stay
 * in _subDisposables.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics.CodeAnalysis;
using System.Linq;
using System.Reactive.Disposables;
using Gtk;
using GarraRio.GTK.Helpers.Events;
using GarraRio.GTK.Helpers.Theme;
using Velbebex.MVVM.GTK;
using Velbebex.MVVM.IoC;
using Velbebex.MVVM.ViewLocation;
using Velbebex.ViewModels.Triggers.Properties.DigitalTrigger;

namespace GarraRio.GTK.Triggers.Properties.DigitalTrigger
{
	public class DigitalTriggerEntryView : Grid
	{
		private static readonly IViewLocator ViewLocator = VelbebexIoC.Default.Resolve<IViewLocator>(VelbebexIoC.DefaultInstanceName);
		private readonly DigitalTriggerEntryViewModel _viewModel;
		private readonly CompositeDisposable _disposables = new CompositeDisposable();
		/// <summary>
		/// Holds objects that last as long as this view; unlike _disposables, it is never cleared
		/// during a rebuild.
		/// </summary>
		private readonly CompositeDisposable _subDisposables = new CompositeDisposable();
		private Label _titleLabel;
		private Grid _digitalGrid;
		/// <summary>
		/// Kept alongside the grid so focus requests can find an item by Index without walking the
		/// grid's children.
		/// </summary>
		private IList<DigitalTriggerEntryItemView> _digitalTriggerEntryViews;

		public DigitalTriggerEntryView(DigitalTriggerEntryViewModel vm)
		{
			_viewModel = vm;
			InitView();
			MakeBindings();
		}

		[SuppressMessage("ReSharper", "CSharpWarnings::CS0618")]
		private void InitView()
		{
			_titleLabel = new Label
			              {
				              Halign = Align.Start,
				              Valign = Align.Start,
				              HeightRequest = 15,
				              MarginTop = 15,
				              MarginBottom = 5
			              };

			_digitalGrid = new Grid
			              {
				              ColumnSpacing = 2,
				              RowSpacing = 2
			              };

			CreateConditionalGridRows();

			_subDisposables.Add(_titleLabel);
			_subDisposables.Add(_digitalGrid);

			Attach(_titleLabel, 0, 0, 1, 1);
			Attach(_digitalGrid, 0, 1, 1, 1);

			SetThemes();
		}

		[SuppressMessage("ReSharper", "CSharpWarnings::CS0618")]
		private void SetThemes()
		{
			var themer = new ThemedCssProvider();
			_subDisposables.Add(themer);

			themer.ThemeWidget(_titleLabel);
		}

		[SuppressMessage("ReSharper", "CSharpWarnings::CS0618")]
		private void CreateConditionalGridRows()
		{
			_digitalTriggerEntryViews = new List<DigitalTriggerEntryItemView>();

			for (var i = 0; i < _viewModel.DigitalTriggerEntryItems.Count(); i++)
			{
				var digitalTriggerEntryItemViewModel = _viewModel.DigitalTriggerEntryItems[i];

				// A view model whose located view is not a DigitalTriggerEntryItemView is skipped,
				// but i still advances, so its grid cell stays empty.
				if (ViewLocator.CreateView(digitalTriggerEntryItemViewModel.GetType(), digitalTriggerEntryItemViewModel) is DigitalTriggerEntryItemView digitalTriggerEntryItemView)
				{
					// Eight cells per row: item 10 goes to column 10 % 8 = 2 of row 10 / 8 = 1.
					var gridColumn = i % 8;
					var gridRow = i / 8;

					_digitalGrid.Attach(digitalTriggerEntryItemView, gridColumn, gridRow, 1, 1);

					digitalTriggerEntryItemView.PassFocusRequested += DigitalTriggerEntryItemView_PassFocusAction;

					_digitalTriggerEntryViews.Add(digitalTriggerEntryItemView);
					_disposables.Add(digitalTriggerEntryItemView);
					// Unhooks the handler when _disposables is cleared or disposed, so removed
					// item views stop calling back into this view.
					_disposables.Add(Disposable.Create(() => digitalTriggerEntryItemView.PassFocusRequested -= DigitalTriggerEntryItemView_PassFocusAction));
				}
			}
		}

		private void DigitalTriggerEntryItemView_PassFocusAction(Widget sender, PassFocusActionEventArgs e)
		{
			var controlIndex = e.ControlIndex;
			var deleteEntry = e.Delete;

			var digitalTriggerEntryItemView = _digitalTriggerEntryViews.FirstOrDefault(a => a.Index.Equals(controlIndex));

			// If no item has that index, the request is dropped.
			digitalTriggerEntryItemView?.GiveFocus(deleteEntry);
		}

	    private void ClearDigitalGridChildren()
	    {
		    while(_digitalGrid.Children.Length != 0)
		    {
			    var toRemove = _digitalGrid.Children[0];
			    _digitalGrid.Remove(toRemove);
		    }

		    _digitalTriggerEntryViews.Clear();
			// CompositeDisposable.Clear disposes every item view and runs every unsubscribe action
			// added for them, leaving the collection reusable for the next build.
			_disposables.Clear();
	    }

		[SuppressMessage("ReSharper", "CSharpWarnings::CS0618")]
		private void MakeBindings()
		{
			_subDisposables.Add(_titleLabel.Localize("Triggers.DigitalTriggerBinaryEntryLabel"));
			_viewModel.DigitalTriggerEntryItems.CollectionChanged += DigitalTriggerEntryItems_CollectionChanged;
			_subDisposables.Add(Disposable.Create(() => _viewModel.DigitalTriggerEntryItems.CollectionChanged -= DigitalTriggerEntryItems_CollectionChanged));
		}

		private void DigitalTriggerEntryItems_CollectionChanged(object sender, System.Collections.Specialized.NotifyCollectionChangedEventArgs e)
		{
			// Any kind of change, even a single add or replace, rebuilds every item view.
			ClearDigitalGridChildren();
			CreateConditionalGridRows();
		}

		protected override void Dispose(bool disposing)
		{
			if (disposing)
			{
				_disposables.Dispose();
				_subDisposables.Dispose();
			}
			base.Dispose(disposing);
		}
	}
}
