/*
 * Shows the digital trigger toggle items as one grid row per item, below a title line made of a
 * localized label and a context help button. Each item's widget is created through the shared view
 * locator from its view model. Any change to the item collection clears the grid and rebuilds
 * every row. Item widgets are held in _disposables, which each rebuild empties, while the title
 * parts, themer and collection subscription stay in _subDisposables until the view is disposed.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics.CodeAnalysis;
using System.Reactive.Disposables;
using Gtk;
using GarraRio.GTK.Controls;
using GarraRio.GTK.Helpers.Theme;
using Velbebex.MVVM.GTK;
using Velbebex.MVVM.IoC;
using Velbebex.MVVM.ViewLocation;
using Velbebex.ViewModels.Triggers.Properties.DigitalTrigger;

namespace GarraRio.GTK.Triggers.Properties.DigitalTrigger
{
	public class DigitalTriggerToggleView : Grid
	{
		private readonly DigitalTriggerToggleViewModel _viewModel;
		private readonly CompositeDisposable _disposables = new CompositeDisposable();
		private readonly CompositeDisposable _subDisposables;
		private Label _titleLabel;
		private ContextHelpButton _infoBox;
		private Grid _digitalGrid;
		private static readonly IViewLocator ViewLocator = VelbebexIoC.Default.Resolve<IViewLocator>(VelbebexIoC.DefaultInstanceName);

		public DigitalTriggerToggleView(DigitalTriggerToggleViewModel vm)
		{
			// A null view model fails here at once instead of later inside InitView.
			_viewModel = vm ?? throw new ArgumentNullException(nameof(vm));
			_subDisposables = new CompositeDisposable();
			InitView();
			MakeBinding();
		}

		private void InitView()
		{
			ColumnHomogeneous = false;

			_titleLabel = new Label
			              {
				              HeightRequest = 15,
				              Halign = Align.Start,
				              Valign = Align.Start,
				              Hexpand = false,
				              Vexpand = false
			              };

			_infoBox = new ContextHelpButton("ContextHelp.DigitalTrigger", "IconsImages.General_InfoButton_alpha_40x40", "");

			var titleBox = new HBox
			               {
				               Halign = Align.Fill,
				               Valign = Align.Fill,
				               MarginBottom = 5
			               };
			titleBox.PackStart(_titleLabel, false, false, 0);
			// The info button is packed with 8 px of padding, which spaces it from the title text.
			titleBox.PackStart(_infoBox, false, false, 8);

			_digitalGrid = new Grid
			               {
				               RowSpacing = 5
			               };

			CreateConditionalGridRows();

			_subDisposables.Add(_titleLabel);
			_subDisposables.Add(_infoBox);
			_subDisposables.Add(_digitalGrid);

			Attach(titleBox, 0, 0, 1, 1);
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

		private void CreateConditionalGridRows()
		{
			for (var i = 0; i < _viewModel.DigitalTriggerToggleItems.Count; i++)
			{
				var digitalTriggerToggleItemViewModel = _viewModel.DigitalTriggerToggleItems[i];

				// Item i goes to row i, so a view model whose located view is not a Widget leaves
				// its row empty.
				if (ViewLocator.CreateView(digitalTriggerToggleItemViewModel.GetType(), digitalTriggerToggleItemViewModel) is Widget digitalTriggerToggleItemView)
				{
					_digitalGrid.Attach(digitalTriggerToggleItemView, 0, i, 1, 1);
					_disposables.Add(digitalTriggerToggleItemView);
				}
			}
		}

		private void ClearDigitalGridChildren()
		{
			while (_digitalGrid.Children.Length != 0)
			{
				var toRemove = _digitalGrid.Children[0];
				_digitalGrid.Remove(toRemove);
			}

			// Clearing disposes each item widget from the last build; _subDisposables is kept.
			_disposables.Clear();
		}

		private void MakeBinding()
		{
			_subDisposables.Add(_titleLabel.Localize("Triggers.DigitalTriggerToggleLabel"));
			_viewModel.DigitalTriggerToggleItems.CollectionChanged += DigitalTriggerToggleItems_CollectionChanged;
			_subDisposables.Add(Disposable.Create(() => _viewModel.DigitalTriggerToggleItems.CollectionChanged -= DigitalTriggerToggleItems_CollectionChanged));
		}

		private void DigitalTriggerToggleItems_CollectionChanged(object sender, System.Collections.Specialized.NotifyCollectionChangedEventArgs e)
		{
			// Rebuilds the whole list for every change, whatever action the event reports.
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
