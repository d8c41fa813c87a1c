/*
 * Shows the measurement lozenges of a MeasurementMainGridViewModel as a grid inside a scrolled
 * slider, next to a fixed right-hand column that holds a lozenge style selector and a reset-all
 * button. The constructor builds nothing. The first size allocation taller than 25 pixels creates
 * the widgets, hooks the view model's collection and style notifications, and creates a widget for
 * each lozenge through the view locator. Later allocations work out how many lozenges fit in a row
 * and re-place them when that count changes. CalculateListHeight sends the view model the ratio
 * between the height the lozenges need and the height allocated.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.Linq;
using System.Reactive.Disposables;
using Gdk;
using Gtk;
using Velbebex.Measurements.Helpers;
using Velbebex.MVVM.Base;
using Velbebex.MVVM.GTK;
using Velbebex.MVVM.IoC;
using Velbebex.MVVM.ViewLocation;
using Velbebex.ViewModels.Measurements;
using GarraRio.GTK.Controls.MultiState;
using GarraRio.GTK.Controls.Themed;
using GarraRio.GTK.Helpers.Theme;
using GarraRio.GTK.Measurements;


namespace GarraRioViews
{
	internal sealed class MeasurementLozengePanel: HBox
	{
		private readonly MeasurementMainGridViewModel           _viewModel;
		/// <summary>
		/// Lozenge widgets in grid order. AddLozengesToGrid relies on index i here matching the
		/// i-th attached grid child.
		/// </summary>
		private readonly List<MeasurementBaseLozengeWidget>     _lozenges     = new List<MeasurementBaseLozengeWidget>();
		private readonly CompositeDisposable                    _disposables  = new CompositeDisposable();
		/// <summary>
		/// Resolved from the default IoC container when the panel is constructed, not passed in.
		/// </summary>
		private readonly IViewLocator                           _viewLocator  = VelbebexIoC.Default.Resolve<IViewLocator>(VelbebexIoC.DefaultInstanceName);

		private ThemedSlider                                          _themedSliderLozengeList;
		private Grid                                                  _lozengeList;
		private ThemedImageLabelButton                                _resetAllMeasurementStatisticsButton;

		/// <summary>
		/// Starts at Large, so the first notification for any other style counts as a crossing and
		/// refreshes the measured lozenge width.
		/// </summary>
		private ValueLozengeStyle                                     _previousValueLozengeStyle                    = ValueLozengeStyle.Large;
		/// <summary>
		/// Last non-zero per-row count from OnSizeAllocated. It keeps its old value when the
		/// computed count is zero, so the row and column arithmetic never divides by zero.
		/// </summary>
		private int                                                   _numberOfLozengesInRow                        = DefaultNumberOfLozengesInRow;
		/// <summary>
		/// Starts at 0, so the first allocation that computes a non-zero count differs from it and
		/// triggers the initial placement.
		/// </summary>
		private int                                                   _previousNumberOfLozengesInRow;

		/// <summary>
		/// False until an allocation taller than 25 pixels builds the child widgets; until then
		/// allocations only reach the base class.
		/// </summary>
		private bool                                                  _everSized;

		// Initial width of a lozenge - used to get an indication of the width be any given lozenge.
		private int                                                   _lozengeWidth                                 = 1;

		private const int                                             DefaultNumberOfLozengesInRow                  = 3;

		// Provides strict checking for known height issue which can cause full height view where slider will never appear.
		private double                                                _lastCalculatedHeight                         = double.NaN;

		/// <summary>
		///   Creates a new instance of the MeasurementLozengePanel for Processing
		/// </summary>
		public MeasurementLozengePanel(MeasurementMainGridViewModel viewModel)
		{
			// Without a view model the constructor returns before setting alignment or expansion,
			// which leaves _viewModel null and the panel with GTK defaults.
			if (viewModel == default(MeasurementMainGridViewModel))
			{
				return;
			}

			_viewModel = viewModel;

            Halign = Align.Fill;
            Valign = Align.Fill;
            
            Hexpand = true;
            Vexpand = true;

			ShowAll();
		}

		/// <summary>
		/// Order matters: the reset button must exist before AddMeasurementEvents attaches the
		/// reset command to it. AddLozenges only creates the widgets and measures their width; the
		/// size-allocation path places them in the grid.
		/// </summary>
		private void InitialiseMeasurementsGridView()
		{
			CreateMeasurementsGridView();

			AddMeasurementEvents();

			if (_viewModel.AllLozenges.Any())
			{
				AddLozenges(_viewModel.AllLozenges);
			}
		}

		private void CreateMeasurementsGridView()
		{
			_everSized = true;
			// Seeds the height CalculateListHeight compares against, so a request whose target
			// equals the current height is not sent.
			_lastCalculatedHeight = AllocatedHeight;
			// This margin is also added into the height that CalculateListHeight requests.
			MarginTop = 25;

			_lozengeList = new Grid
			{
				ColumnSpacing = 10,
				RowSpacing = 5,
				Margin = 0
			};

			_themedSliderLozengeList = new ThemedSlider(true, true, false);
			_themedSliderLozengeList.Margin = 0;

			_disposables.Add(_themedSliderLozengeList);

			_themedSliderLozengeList.AddWithViewport(_lozengeList);
			// The vertical scrollbar stays off until CalculateListHeight switches it to Automatic,
			// which happens once there are lozenges and a real height.
			_themedSliderLozengeList.GetScrolledWindow.VscrollbarPolicy = PolicyType.Never;
			_themedSliderLozengeList.Halign = Align.Fill;
			_themedSliderLozengeList.Hexpand = true;

			var rightAlignedColumn = new VBox(false, 0)
			{
				WidthRequest = 90,
				Halign = Align.Start,
				Hexpand =  false
			};

			_disposables.Add(rightAlignedColumn);

			const int resetAllButtonBottomMargin = 5;

			// PackEnd puts the 90-pixel control column at the right edge while the slider takes
			// the remaining width. OnSizeAllocated subtracts the same 90 when counting lozenges
			// per row.
			PackEnd(rightAlignedColumn, false, false, resetAllButtonBottomMargin);

			PackStart(_themedSliderLozengeList, true, true, 0);

			const int multiStateRowHeight         = 30;

			// The style selector is bound to CurrentLozengeStyle and offers
			// AvailableLozengeStyleCollection, with images named from the given format string.
			var preSetMultiState = new MultiStateListRow<MeasurementMainGridViewModel>(_viewModel,
															e => e.CurrentLozengeStyle,
															e => e.AvailableLozengeStyleCollection,
															"IconsImages.Measurements_{0}_alpha_104x64",
															null,
															MultiStateListOrientation.Horizontal,
															null,
															true,
															-1,
															26,
															16,
															true,
															true,
															0)
			{
				Halign = Align.Start,
				Hexpand = false,
				Valign = Align.Start,
				RowHeight = multiStateRowHeight,
				Vexpand = true
			};

			_disposables.Add(preSetMultiState);

			var vboxMultiState = new HBox();

			vboxMultiState.Add(preSetMultiState);

			vboxMultiState.Valign = Align.Start;
			vboxMultiState.Vexpand = false;

			rightAlignedColumn.PackStart(vboxMultiState, false, false, 5);

			_resetAllMeasurementStatisticsButton = new ThemedImageLabelButton("Measurements.ResetAll", 
                                                                              "CommonTerms.ResetAll.Image", 
                                                                              PositionType.Right, 
                                                                              false, 
                                                                              20, 
                                                                              20, 
                                                                              Align.Center, 
                                                                              Align.Start, 
                                                                              10, 
                                                                              0, 
                                                                              labelSize:"largeFont")
			{
				Vexpand = false,
				Valign = Align.End,
                Halign = Align.Start,
				WidthRequest = 80
			};

			rightAlignedColumn.PackEnd(_resetAllMeasurementStatisticsButton, false, false, resetAllButtonBottomMargin); //bottom

			_disposables.Add(_resetAllMeasurementStatisticsButton);

			var multiStateThemedCssProvider = new ThemedCssProvider();
			_disposables.Add(multiStateThemedCssProvider);

			multiStateThemedCssProvider.ThemeWidget(this);
			multiStateThemedCssProvider.ThemeWidget(preSetMultiState);

			// This engine resolves the {{$disabled}} placeholder in the stylesheet below. The
			// mapping tied to GtkVersion 3.18 yields insensitive and the mapping with no version
			// yields disabled, giving the pseudo-class name for the disabled reset button.
			var multiStateCustomTemplateEngine = new VariableSubstitutionEngine();

			multiStateCustomTemplateEngine.Define
			(
				"disabled", 
				new List<VariableMapping>
				{
					new VariableMapping(new GtkVersion(3, 18, null), "insensitive"),
					new VariableMapping(null, "disabled")
				}
			);

			var style =
				@"
@define-color fb_fg_normal {{ButtonNormalForegroundColor}};
@define-color fb_bg_normal {{ButtonNormalBackgroundColor}};
@define-color fb_border_normal {{ButtonNormalBorderColor}};
@define-color fb_fg_hover {{ButtonHoverForegroundColor}};
@define-color fb_bg_hover {{ButtonHoverBackgroundColor}};
@define-color fb_fg_pressed {{ButtonPressedForegroundColor}};
@define-color fb_bg_pressed {{ButtonPressedBackgroundColor}};
@define-color fb_fg_disabled {{ButtonDisabledForegroundColor}};
@define-color fb_bg_disabled {{ButtonDisabledBackgroundColor}};
@define-color fb_border_disabled {{ButtonDisabledBorderColor}};

.bordered_box {
  border-style: none;
  border-width: 1px;
  border-color: {{MainWindowBorderColor}};
  background-image: none;
  background-color: {{MainWindowBackgroundColor}};
}

.reset_button,
.reset_button * {
  border-radius: {{$normalCornerRadius}};
  border-width: 1px;
  border-style: solid;
  font-size: {{$mediumFont}};
  color: @fb_fg_normal;
  background-color: @fb_bg_normal;
  border-color: @fb_border_normal;
}

.reset_button:hover,
.reset_button:hover * {
  color: @fb_fg_hover;
  background-color: @fb_bg_hover;
}

.reset_button:active,
.reset_button:active * {
  color: @fb_fg_pressed;
  background-color: @fb_bg_pressed;
}

.reset_button:{{$disabled}},
.reset_button:{{$disabled}} * {
  color: @fb_fg_disabled;
  background-color: @fb_bg_disabled;
  border-color: @fb_border_disabled;
}
";
			var customTemplateCssProvider = new ThemeCssProvider(style, multiStateCustomTemplateEngine);
			_disposables.Add(customTemplateCssProvider);
			// The panel gets the bordered_box class and the reset button gets reset_button,
			// matching the selectors in the stylesheet above.
			customTemplateCssProvider.ThemeWidget(this,new[] { "bordered_box" });
			customTemplateCssProvider.ThemeWidget(_resetAllMeasurementStatisticsButton,"reset_button");

			// The Shown handler reapplies ResetStatisticsButtonRequired to the reset button, which
			// the ShowAll below otherwise makes visible.
			Shown += MeasurementLozengePanel_Shown;

			ShowAll();
		}

		private void MeasurementLozengePanel_Shown(object sender, EventArgs arguments)
		{
			if (_viewModel.ResetStatisticsButtonRequired)
			{
				_resetAllMeasurementStatisticsButton.Show();
			}
			else
			{
				_resetAllMeasurementStatisticsButton.Hide();
			}
		}

		/// <summary>
		/// Returns false when the style is unchanged. Otherwise it records the new style and
		/// reports a crossing: Compact to Large gives true, and Compact to Complex gives false.
		/// </summary>
		private bool PreviousAndCurrentValueLozengeStyleForceLayoutChange(ValueLozengeStyle currentValue)
		{
			bool result = false;
			if (currentValue != _previousValueLozengeStyle)
			{
				// A relayout is needed only when crossing into or out of Large. Switching
				// between the other styles only records the new value.
				result = (currentValue != ValueLozengeStyle.Large && _previousValueLozengeStyle == ValueLozengeStyle.Large)
						 || (currentValue == ValueLozengeStyle.Large && _previousValueLozengeStyle != ValueLozengeStyle.Large);

				_previousValueLozengeStyle = currentValue;
			}

			return result;
		}

		/// <summary>
		/// All three subscriptions end on Dispose: the collection handler is removed explicitly,
		/// and the command and style bindings are released through _disposables.
		/// </summary>
		private void AddMeasurementEvents()
		{
			_viewModel.AllLozenges.CollectionChanged += AllLozenges_CollectionChanged;

			_disposables.Add(_resetAllMeasurementStatisticsButton.AttachObserver(_viewModel.ResetAllMeasurementStatisticsCommand));

			// Style changes are observed on CurrentLozengeStyle, while the handler reads
			// ValueLozengeStyle.
			_disposables.Add(_viewModel.AttachMethodUp(() => _viewModel.CurrentLozengeStyle, LozengeStyle_Progagated));
		}

		/// <summary>
		/// Takes a non-generic IEnumerable so it accepts both the view model's collection and
		/// NewItems from a change event. Each item must be a ViewModelBase because of the typed
		/// foreach.
		/// </summary>
		private void AddLozenges(IEnumerable lozengeList)
		{
			foreach (ViewModelBase lozenge in lozengeList)
			{
				var vc = _viewLocator.CreateView(lozenge.GetType(), lozenge) as MeasurementBaseLozengeWidget;

				if (vc == null)
				{
					// Views that are not lozenge widgets are skipped and never reach _lozenges.
					continue;
				}

				vc.Disposing += LozengeWidget_Disposing;

				_lozenges.Add(vc);

				// A width of 1 marks it as not yet measured, so only the first lozenge added sets
				// it, using the current ValueLozengeStyle.
				if (_lozengeWidth == 1)
				{
					_lozengeWidth = _lozenges[0].GetWidthOfView(_viewModel.ValueLozengeStyle);
				}
			}
		}

		/// <summary>
		/// Determines whether the grid can be shown based upon height calculations. The view visibility needs to consider being underneath
		/// businesses logic, dependant upon the visibility of header and thumbnail controls, which in turn influences this grids height, hence visibility.
		/// </summary>
		protected override void OnSizeAllocated(Rectangle allocation)
		{
			// First pass: allocations go to the base class until one is taller than 25 pixels. The
			// child widgets are then built, and this branch is never taken again.
			if (!_everSized)
			{
				//	The grid cannot be presented until it has a large enough size.
				base.OnSizeAllocated(allocation);

				if (AllocatedHeight <= 25)
				{
					return;
				}

				InitialiseMeasurementsGridView();
				return;
			}

            const int RightAlignedColumnWidth = 90;

			// The allocated span minus the 90-pixel column and 28 more pixels is divided by the
			// lozenge width plus 15. With a span of 800 and a width of 150, (800 - 90 - 20 - 8) /
			// 165 = 682 / 165 = 4 per row by integer division.
			int numberInARow = (allocation.Right - allocation.Left - RightAlignedColumnWidth - 20 - 8) / (_lozengeWidth + 3 + 12);
			if (numberInARow != 0)
			{
				_numberOfLozengesInRow = numberInARow;
			}

			// The grid is rebuilt only when the count differs from the last one seen. Clearing it
			// and re-appending moves every lozenge to its new row and column.
			if (numberInARow != _previousNumberOfLozengesInRow)
			{
				_previousNumberOfLozengesInRow = numberInARow;

				CalculateListHeight();

				RemoveLozenges();
				AddLozengesToGrid();
			}

			// The height is checked again after the base class has handled this allocation.
			base.OnSizeAllocated(allocation);

			CalculateListHeight();
		}

		private void LozengeWidget_Disposing(object sender, EventArgs e)
		{
			var lozenge = sender as MeasurementBaseLozengeWidget;

			if (lozenge == null)
			{
				return;
			}

			// A lozenge whose Window is null stays subscribed and stays in _lozenges; only
			// realized widgets trigger the relayout.
			if (lozenge.Window == null)
			{
				return;
			}

			lozenge.Disposing -= LozengeWidget_Disposing;

			// The grid is emptied first so AddLozengesToGrid re-attaches each remaining lozenge
			// from index 0, closing the gap left by the disposed one.
			RemoveLozenges();

			_lozenges.Remove(lozenge);

			AddLozengesToGrid();
		}

		private void AddLozengesToGrid()
		{
			// Appends only what is not yet attached, so the grid must hold exactly the first
			// placedCount entries of _lozenges.
			var placedCount = _lozengeList.AllChildren.Cast<Widget>().Count();

			var newCount = _lozenges.Count;

			for (var i = placedCount; i < newCount; ++i)
			{
				var widget = _lozenges[i];
				// Placement is row-major: with 3 per row, index 4 goes to row 4 / 3 = 1 and column
				// 4 % 3 = 1.
				var row = (int)Math.Floor(i / (double)_numberOfLozengesInRow);
				var column = i % _numberOfLozengesInRow;

				_lozengeList.Attach(widget, column, row, 1, 1);
			}
		}

		private void CalculateListHeight()
		{
			const int Widget = 1;

			// Nothing is requested before a real height exists or while there are no lozenges.
			// This also keeps the _lozenges[0] reads below in range.
			if (AllocatedHeight <= Widget || _lozenges.Count == 0)
			{
				return;
			}

			_themedSliderLozengeList.GetScrolledWindow.VscrollbarPolicy = PolicyType.Automatic;

			const int AllTwoRowsPlusSpacing = Widget;
			const int DoubleLining = 2;

			double divisionBy;

			// Large lozenges take one row each. Otherwise this is a ceiling division: 7 lozenges
			// at 3 per row give (7 - 1) / 3 + 1 = 3 rows.
			int numberOfRows = _viewModel.IsLarge ? _lozenges.Count : (_lozenges.Count - 1) / _numberOfLozengesInRow + Widget;

			int lozengeSingleHeight = _lozenges[0].GetHeightOfView(ValueLozengeStyle.Compact);
			int lozengeDoubleHeight = _lozenges[0].GetHeightOfView(ValueLozengeStyle.Complex);

			// The target height is capped at two double-height rows plus the grid's row spacing;
			// rows beyond that are left to the Automatic scrollbar.
			long heightOfLozengeArea = lozengeDoubleHeight * DoubleLining + _lozengeList.RowSpacing;

			// Compact asks for one single-height row, one double-height row when there are two
			// rows, and the cap beyond that. Complex asks for one double-height row or the cap.
			// Large always asks for the cap, and any other style leaves only the margin.
			switch (_viewModel.ValueLozengeStyle)
			{
				case ValueLozengeStyle.Compact:
					divisionBy = numberOfRows == AllTwoRowsPlusSpacing
									? lozengeSingleHeight
									: numberOfRows == DoubleLining
											? lozengeDoubleHeight
											: heightOfLozengeArea;
					break;
				case ValueLozengeStyle.Complex:
					divisionBy = numberOfRows >= DoubleLining
									? heightOfLozengeArea
									: lozengeDoubleHeight;
					break;
				case ValueLozengeStyle.Large:
					divisionBy = heightOfLozengeArea;
					break;
				default:
					divisionBy = 0;
					break;
			}

			// MarginTop (25 once built) plus 10 is added, so a 200-pixel target becomes 235.
			divisionBy = divisionBy + (MarginTop + 10);

			// The same target as the last request is not sent again, so repeated allocations do
			// not re-issue one ratio.
			if (Math.Abs(_lastCalculatedHeight - divisionBy) < double.Epsilon)
			{
				return;
			}

			double ratio = divisionBy / AllocatedHeight;

			// A ratio that rounds to 1 at four decimals means the height already fits. For
			// example, 235 needed over 470 allocated sends 0.5 and records 235.
			if (Math.Round(ratio, 4).CompareTo(1) != 0)
			{
				_lastCalculatedHeight = divisionBy;

				_viewModel.SizeRatioChangeRequest.Execute(ratio);
			}
		}

		private void AllLozenges_CollectionChanged(object sender, NotifyCollectionChangedEventArgs e)
		{
			// Only Add and Reset change the widgets; other actions only run the refresh below.
			switch (e.Action)
			{
				case NotifyCollectionChangedAction.Add:
					AddLozenges(e.NewItems);
					AddLozengesToGrid();
					_themedSliderLozengeList.ScrollToBottom();

					break;

				case NotifyCollectionChangedAction.Reset:
					RemoveLozenges();
					// The grid lets go of the widgets first. They are then disposed with their
					// Disposing handlers detached, and the list is cleared last.
					DisposeLozenges();
					_lozenges.Clear();
					break;
			}

			_lozengeList.Show();

			if (_viewModel.ResetStatisticsButtonRequired)
			{
				_resetAllMeasurementStatisticsButton.Show();
			}
			else
			{
				_resetAllMeasurementStatisticsButton.Hide();
			}
		}

		private void DisposeLozenges()
		{
			// The handler is detached before each Dispose so LozengeWidget_Disposing cannot remove
			// entries from _lozenges while this loop enumerates it.
			foreach (MeasurementBaseLozengeWidget lozenge in _lozenges)
			{
				lozenge.Disposing -= LozengeWidget_Disposing;
				lozenge.Dispose();
			}
		}

		private void RemoveLozenges()
		{
			// ToArray takes a snapshot, because each Remove changes the child collection being
			// enumerated.
			foreach (Widget vc in _lozengeList.AllChildren.Cast<Widget>().ToArray())
			{
				_lozengeList.Remove(vc);
			}
		}

		protected override void Dispose(bool disposing)
		{
			if (disposing)
			{
				// The collection handler goes first so no late notification reaches widgets being
				// disposed. Lozenge widgets are disposed separately because they are not in
				// _disposables.
				_viewModel.AllLozenges.CollectionChanged -= AllLozenges_CollectionChanged;

				DisposeLozenges();

				_disposables.Dispose();

				Shown -= MeasurementLozengePanel_Shown;
			}

			base.Dispose(disposing);
		}

		/// <summary>
		/// Runs on each CurrentLozengeStyle notification. It refreshes the measured width only when
		/// the style crosses Large, updates the reset button and recomputes the height; the new
		/// width changes the per-row count on the next size allocation.
		/// </summary>
		private void LozengeStyle_Progagated(string viewModelnameOfProp)
		{
			if (PreviousAndCurrentValueLozengeStyleForceLayoutChange(_viewModel.ValueLozengeStyle) && _lozenges.Any())
			{
				_lozengeWidth = _lozenges[0].GetWidthOfView(_viewModel.ValueLozengeStyle);
			}

			if (_viewModel.ResetStatisticsButtonRequired)
			{
				_resetAllMeasurementStatisticsButton.Show();
			}
			else
			{
				_resetAllMeasurementStatisticsButton.Hide();
			}

			CalculateListHeight();
		}
	}
}
