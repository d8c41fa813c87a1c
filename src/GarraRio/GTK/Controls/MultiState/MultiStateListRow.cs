using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Collections.Specialized;
using System.Linq.Expressions;
using System.Reactive.Disposables;
using System.Reactive.Linq;
using System.Reflection;
using Gtk;
using Velbebex.Helpers.Extensions.Enumerable;
using Velbebex.MVVM.Base;
using Velbebex.MVVM.Interfaces;
using Velbebex.MVVM.IoC;
using GarraRio.GTK.Helpers.Extensions;

namespace GarraRio.GTK.Controls.MultiState
{
	/// <summary>
	/// Creates a list of buttons that is bound to the value of one field or property in a given ViewModel. The buttons represent a set of choices, where only one can be selected at a time.
	/// </summary>
	/// <typeparam name="TViewModel">the type of the ViewModel containing all of the data.</typeparam>
	/// <exception cref="ArgumentNullException"><paramref name="currentSelectionExpression"/>, <paramref name="availableChoicesExpression"/>, and <paramref name="viewModel"/> cannot be a null value.</exception>
	public class MultiStateListRow<TViewModel> : EventBox where TViewModel : ViewModelBase
    {
	    private readonly int _widthInChildren;
	    private readonly PropertyInfo _selectionPropertyInfo;
	    private readonly PropertyInfo _availableChoicesPropertyInfo;

	    /// <summary>
	    /// A CompositeDisposable that stores our subscriptions so we can destroy them easily when <see cref="ViewModel"/> is destroyed.
	    /// </summary>
		private readonly CompositeDisposable NotifyPropertyChanges = new();

	    /// <summary>
	    /// Store the text formatting function that can be used to generate custom labels
	    /// </summary>
	    private readonly string _buttonResourceLocalisationFormat;

	    /// <summary>
	    /// The function that accepts an index and value of a button label, and tells the caller what text to display on the button.
	    /// Will be ignored if <see cref="_buttonCreateAction"/> is provided.
	    /// </summary>
	    private readonly Func<int, string, string> _getButtonTextFunction;

	    /// <summary>
	    /// How the buttons are orientated (Horizontal or Vertical).
	    /// </summary>
	    private readonly MultiStateListOrientation _orientation;

		/// <summary>
		/// A function that will be used to create new buttons on collection modification.
		/// </summary>
		private readonly Func<int, string, bool, bool, MultiStateListItem> _buttonCreateAction;

		protected readonly TViewModel ViewModel;
		private readonly bool _automaticallyFill;
		private readonly int _iconWidth;
		private readonly int _iconHeight;
		private readonly int _buttonTitleMargins;
		private readonly bool _isFixedSize;
		private bool _isNotifyingChildren;
		private bool _isComplete;
		private ObservableCollection<string> _availableChoicesList;
		private readonly Grid _grid;
		private readonly static ISynchronizer Synchronizer = VelbebexIoC.Default.Resolve<ISynchronizer>(VelbebexIoC.DefaultInstanceName);
		internal IList<MultiStateListItem> items = new List<MultiStateListItem>();
		private int _rowHeight = -1;

		/// <summary>
		/// Create a new <see cref="MultiStateListRow{TViewModel}"/>.
		/// </summary>
		/// <param name="viewModel">The ViewModel that contains the properties described by <paramref name="currentSelectionExpression"/> and <paramref name="availableChoicesExpression"/>.</param>
		/// <param name="currentSelectionExpression">An expression describing the <see cref="PropertyInfo"/> we will bind to within <paramref name="viewModel"/>. This property represents the actively selected value and should always be a string type.</param>
		/// <param name="availableChoicesExpression">An expression describing the <see cref="PropertyInfo"/> that represents the collection of available choices within <paramref name="viewModel"/>. The property should always have an observable collection containing strings.</param>
		/// <param name="buttonResourceLocalisationFormat">The format used when displaying the text on the buttons.</param>
		/// <param name="getButtonTextFunction">A function that gives the text to display on a button from its index and value.</param>
		/// <param name="orientation">How the buttons will be orientated (Horizontal or Vertical)</param>
		/// <param name="buttonCreateAction">The function that will be used to create new buttons when their collection is modified.</param>
		/// <param name="automaticallyFill">If this is true, then space will be used to make the container be the same size as its parent (that is, will be set to expand)</param>
		/// <param name="widthInChildren">For Horizontal rows, this dictates how many rows of buttons should be drawn before a new row of buttons is created (rows being stacked on top of each other). Similarly, for vertical rows, it determines how many columns of buttons will be drawn before a new column of buttons is created. Use widthInChildren&lt;1 to ask for as many as possible.</param>
		/// <param name="iconWidth">The width of the button icons</param>
		/// <param name="iconHeight">The height of the button icons</param>
		/// <param name="fixedSize">Whether or not the buttons have a fixed size</param>
		/// <param name="columnHomogeneous">Sets the homogeneity of the buttons</param>
		/// <param name="buttonTitleMargins">Custom pixels away from border to be added as padding to button titles.</param>
		/// <exception cref="ArgumentNullException">If <paramref name="currentSelectionExpression"/>, <paramref name="availableChoicesExpression"/>, or <paramref name="viewModel"/> have the value null.</exception>
		public MultiStateListRow(TViewModel viewModel
			, Expression<Func<TViewModel, string>> currentSelectionExpression
			, Expression<Func<TViewModel, ObservableCollection<string>>> availableChoicesExpression
			, string buttonResourceLocalisationFormat = null
			, Func<int, string, string> getButtonTextFunction = null
			, MultiStateListOrientation orientation = MultiStateListOrientation.Horizontal
			, Func<int, string, bool, bool, MultiStateListItem> buttonCreateAction = null
			, bool automaticallyFill = true
			, int widthInChildren = -1
			, int iconWidth = -1
			, int iconHeight = -1
			, bool fixedSize = true
			, bool columnHomogeneous = true
			, int buttonTitleMargins = 0)
		{
			// Preconditions.
			if (currentSelectionExpression == null)
			{
				throw new ArgumentNullException(nameof(currentSelectionExpression));
			}

			if (availableChoicesExpression == null)
			{
				throw new ArgumentNullException(nameof(availableChoicesExpression));
			}

			if (viewModel == null)
			{
				throw new ArgumentNullException(nameof(viewModel));
			}

			// Init.
			ViewModel = viewModel;
			// Each expression must be a direct member access such as vm => vm.Prop. Anything else
			// throws InvalidCastException here. A field rather than a property gives null and
			// fails later on first use.
			_selectionPropertyInfo = ((MemberExpression)currentSelectionExpression.Body).Member as PropertyInfo;
			_availableChoicesPropertyInfo = ((MemberExpression)availableChoicesExpression.Body).Member as PropertyInfo;
			_buttonResourceLocalisationFormat = buttonResourceLocalisationFormat;
			_getButtonTextFunction = getButtonTextFunction;
			_orientation = orientation;
			// Any value below 1 becomes int.MaxValue, which means one unbroken line of buttons.
			_widthInChildren = widthInChildren < 1 ? int.MaxValue : widthInChildren;
			_buttonCreateAction = buttonCreateAction;
			_automaticallyFill = automaticallyFill;
			_iconWidth = iconWidth;
			_iconHeight = iconHeight;
			_isFixedSize = fixedSize;
			_buttonTitleMargins = buttonTitleMargins;

			// Container initialization.
			if (!_automaticallyFill)
			{
				// Without automatic fill, the grid keeps its default alignment and does not expand
				// into its parent.
				_grid = new Grid
				{
					ColumnHomogeneous = columnHomogeneous
				};
			}
			else
			{
				_grid = new Grid
				{
					ColumnHomogeneous = columnHomogeneous,
					// EXPAND
					Valign = Align.Fill,
					Vexpand = true,
					Halign = Align.Fill,
					Hexpand = true
				};
			}

			// This order matters: subscriptions exist before buttons are built, and selection is
			// applied only after the buttons exist.
			Child = _grid;

			// There are three key things to do here: Respond to VM changes, respond to collection changes (creating items), and initialize state (in that order).
			// Respond to VM observable updates (set changed flag).
			ResponseInit();
			// Respond to changes in events
			SetInputResponsiveness();
			// Initialize state
			InitCurrentState();
			// Until this flag is set, SelectedChanged raised while buttons are being built cannot
			// write back to the view model.
			_isComplete = true;
		}
		private void ResponseInit()
		{
			// Notifications are moved onto the main scheduler because GTK widgets may only be
			// touched there.
			NotifyPropertyChanges.Add(ViewModel.WhenPropertyChanged.ObserveOn(Synchronizer.MainScheduler).Subscribe(PropertyChanged));
		}

		/// <summary>
		/// Set a single shared height for all the grid's buttons.
		/// Buttons are the requested height, but not all buttons will fill the given space when they are in the same collection. Not all buttons can scale to fit their space. Some buttons will scale to the container size, others won't.
		/// For example, a padding to force a minimum distance between buttons is not currently possible without also forcing a minimum distance between the button's contents. This may be changed in the future, but could require substantial change in the CSS structure (maybe a lot more buttons).
		/// </summary>
		public int RowHeight
		{
			get => _rowHeight;
			set
			{
				// Setting the same height again does nothing, so layout is not requested twice.
				if (value == _rowHeight)
					return;
				_rowHeight = value;
				SetRowHeights();
			}
		}

		/// <summary>
		/// Initialize the current state by finding the active item in in our collection and updating the <see cref="MultiStateListItem.IsSelected"/> of all items based on their state.
		/// </summary>
		private void InitCurrentState()
		{
			// The flag stops the IsSelected changes below from echoing back into the view model
			// through NewButton_SelectedChanged.
			_isNotifyingChildren = true;
			// A null selection is compared as "None", so an item whose value is "None" is shown as
			// selected in that case.
			string myChildSelection = _selectionPropertyInfo.GetValue( ViewModel ) as string ?? "None";
			foreach (MultiStateListItem myButton in items)
			{
				myButton.IsSelected = myButton.Value == myChildSelection;
			}
			_isNotifyingChildren = false;
		}

		/// <summary>
		/// Subscribe to updates on our ViewModel.
		/// </summary>
		private void SetInputResponsiveness()
		{
			// The handler is moved from the old collection to the new one so no stale collection
			// keeps calling back into this row.
			ObservableCollection<string> lastCollection = _availableChoicesList;
			if(_availableChoicesList is not null)
				_availableChoicesList.CollectionChanged -= AvailableChoicesList_CollectionChanged;
			_availableChoicesList = _availableChoicesPropertyInfo.GetValue( ViewModel ) as ObservableCollection<string>;
			if(_availableChoicesList is not null)
				_availableChoicesList.CollectionChanged += AvailableChoicesList_CollectionChanged;
			// A null collection reaching CreateButtons would throw on Count.
			if (_availableChoicesList.HasChangedFrom( lastCollection ))
			{
				CreateButtons();
			}
		}

		/// <summary>
		/// Create Buttons based on our ViewModel's contents.
		/// </summary>
		private void CreateButtons()
		{
			// Old buttons are removed and disposed first; new ones are attached only after that.
			ClearItems();
			CreateButtonsInner();
			SetRowHeights();
		}
		private void CreateButtonsInner()
		{
			bool isHorizontal = _orientation == MultiStateListOrientation.Horizontal;

			// An empty box spanning the full line width makes a homogeneous grid reserve
			// widthInChildren cells. A short last line therefore keeps the same cell size.
			if (_widthInChildren < int.MaxValue) 
			{ // add padding on the opposite side of the grid to force max widths.
				// Add as a container with no children so that it can be smoothly resized with the rest of the Grid
				Box margin = new Box(Orientation.Horizontal,0);
				_grid.Attach( margin , 0 , 0 , (isHorizontal) ? _widthInChildren : 1 , (isHorizontal) ?  1 : _widthInChildren );
			}
			
			// Create Widgets 
			for (int myCounter = 0; myCounter < _availableChoicesList.Count; myCounter++)
			{
				var myChoice = _availableChoicesList[myCounter];
				var coordinates = GetWidgetCoordinates( myCounter );

				// Calculate if first or last
				int columnCount = _availableChoicesList.Count;
				// For example, 10 choices with width 4 give (9/4)+1 = 3 lines of buttons.
				int maxColumn = isHorizontal ?  (columnCount - 1)/_widthInChildren + 1 : _widthInChildren;
				int maxRow = isHorizontal ? _widthInChildren :  (columnCount - 1)/_widthInChildren + 1;

				int firstRow = 0;
				int firstColumn = 0;

				int lastRow = maxRow - 1;
				int lastColumn = maxColumn - 1;

				bool isLeftChild = coordinates.Column == firstColumn;
				bool isRightChild = coordinates.Column == lastRow || (columnCount%_widthInChildren != 0 && (isHorizontal? coordinates.Row == lastColumn : coordinates.Column == lastRow-1) && ((isHorizontal)? coordinates.Column == columnCount%maxRow -1 : coordinates.Row > columnCount%maxColumn -1));
				bool isTopChild = coordinates.Row == firstRow;
				bool isBottomChild = coordinates.Row == lastColumn || (columnCount%_widthInChildren != 0 && (isHorizontal? coordinates.Row == lastColumn -1:coordinates.Column == lastRow) && ((isHorizontal)? coordinates.Column > columnCount%maxRow -1: coordinates.Row == columnCount%maxColumn -1));

				// Create a new Widget
				// If has been overridden by providing an create action, override our chosen action.

				MultiStateListItem newButton = (_buttonCreateAction?.Invoke( myCounter , myChoice , myCounter == 0 , myCounter == _availableChoicesList.Count - 1 ))
				 ?? CreateNewButton(myCounter, myChoice, false, false, isLeftChild , isRightChild , isTopChild , isBottomChild);
 
				if (newButton == null)
				{
					// A null button stops creation, so later choices get no button and ShowAll is
					// skipped.
					return;
				}

				// Set up for use, and hook into the "SelectedChanged" event.
				newButton.Visible = true;
				_grid.Attach( newButton , coordinates.Column , coordinates.Row , 1, 1 );
				// Every attached button is subscribed here and unsubscribed in ClearItems or
				// Dispose.
				newButton.SelectedChanged += NewButton_SelectedChanged;

				items.Add( newButton );
			}

			ShowAll();
		}

		/// <summary>
		/// Updates the visible height of all buttons if <see cref="RowHeight"/> is set to a valid value.
		/// </summary>
		private void SetRowHeights()
		{
			// Any height below 1, including the default -1, leaves HeightRequest unchanged.
			if ( RowHeight < 1 )
				return;

			int columnCount = _availableChoicesList.Count;
			// This is a ceiling division. For example, 10 choices with width 4 give 2 plus 1,
			// which is 3 lines.
			int rows = columnCount / _widthInChildren;
			if (columnCount % _widthInChildren > 0)
				rows ++;		

			// For vertical orientation the count is the same, but here it is always applied as
			// height.
			HeightRequest = rows * RowHeight;
		}

		/// <summary>
		/// Given an index within our collection, get the position of the item in a two dimensional space, given our layout structure.
		/// </summary>
		private GridCoordintate GetWidgetCoordinates(int itemIndex)
		{
			bool isHorizontal = _orientation == MultiStateListOrientation.Horizontal;

			// Horizontal layout fills along a row and wraps downward. For example, index 5 with
			// width 4 lands at column 1, row 1. Vertical layout swaps the two.
			int column = isHorizontal ? itemIndex % _widthInChildren : itemIndex / _widthInChildren;
			int row = isHorizontal ? itemIndex / _widthInChildren : itemIndex % _widthInChildren;

			return new GridCoordintate( column , row );
		}

		/// <summary>
		/// Create a new item for inserting into our grid.
		/// </summary>
		protected virtual MultiStateListItem CreateNewButton(int buttonIndex, string choice, bool isFirst, bool isLast)
		{
			MultiStateListItem newButton;
			if (_getButtonTextFunction == null)
			{
				// This overload always builds a horizontal item with the default icon sizes,
				// whatever the row's settings are.
				newButton = new MultiStateListItem(choice, _buttonResourceLocalisationFormat, true, isFirst, isLast, MultiStateListOrientation.Horizontal, -1, -1, _isFixedSize, _buttonTitleMargins);
			}
			else
			{
				// A custom text function turns resource lookup off, and its result replaces the
				// label.
				string buttonTextFromIndex = _getButtonTextFunction(buttonIndex, choice);
				newButton = new MultiStateListItem(choice, null, false, isFirst, isLast, MultiStateListOrientation.Horizontal, -1, -1, _isFixedSize, _buttonTitleMargins)
				{
					Label = buttonTextFromIndex
				};
			}
			
			if (_automaticallyFill)
			{
				newButton.Valign = Align.Fill;
				newButton.Vexpand = true;
				newButton.Halign = Align.Fill;
				newButton.Hexpand = true;
			}

			// With the default icon height of -1, the content grid gets GTK's natural height.
			newButton.ContentGrid.HeightRequest = _iconHeight;

			return newButton;
		}

		/// <summary>
		/// Create a new MultiStateListItem with context based on the index in the collection
		/// </summary>
		protected virtual MultiStateListItem CreateNewButton( int buttonIndex , string choice , bool isFirst , bool isLast , bool isLeft , bool isRight , bool isTop , bool isBottom )
		{
			MultiStateListItem newButton;
			if ( _getButtonTextFunction == null )
			{
				newButton = new MultiStateListItem( choice , isLeft , isRight , isTop , isBottom , _buttonResourceLocalisationFormat , true , isFirst , isLast , MultiStateListOrientation.Horizontal , _iconWidth , _iconHeight , _isFixedSize , _buttonTitleMargins );
			}
			else
			{
				string buttonTextFromIndex = _getButtonTextFunction( buttonIndex , choice );
				newButton = new MultiStateListItem( choice , isLeft , isRight , isTop , isBottom , null , false , isFirst , isLast , _orientation, _iconWidth , _iconHeight , _isFixedSize , _buttonTitleMargins )
				{
					Label = buttonTextFromIndex
				};
			}

			if ( _automaticallyFill )
			{
				newButton.Valign = Align.Fill;
				newButton.Vexpand = true;
				newButton.Halign = Align.Fill;
				newButton.Hexpand = true;
			}

			newButton.ContentGrid.HeightRequest = _iconHeight;

			return newButton;
		}

		/// <summary>
		/// Clear the Gtk Widgets we've placed in the grid, and dispose the memory they contained.
		/// </summary>
		private void ClearItems()
		{
			// Children[0] is read again each pass because removing a child changes the array.
			while (_grid.Children.Length != 0)
			{
				_grid.Remove(_grid.Children[0]);
			}
			foreach (var button in items)
			{
				// Handlers are detached before disposal so a disposed button cannot call back into
				// this row.
				button.SelectedChanged -= NewButton_SelectedChanged;
				button.Dispose();
			}
			items.Clear();
		}

		/// <summary>
		/// Given a change in our collection of available choices, recreate the buttons and refresh their selection state.
		/// </summary>
		/// <param name="sender">the sender of this callback</param>
		/// <param name="e">a <see cref="NotifyCollectionChangedEventArgs"/> that describes the changes that were made to the <see cref="ViewModel"/>.</param>
		private void AvailableChoicesList_CollectionChanged(object sender, NotifyCollectionChangedEventArgs e)
		{
			// Any change, even a single add, rebuilds every button, and the selection is then
			// applied again.
			CreateButtons();
			InitCurrentState();
		}

		/// <summary>
		/// Given a change in the current focus, update our internal state flag and then the our ViewModel.
		/// </summary>
		/// <param name="sender">the sender of this callback</param>
		/// <param name="e">an <see cref="EventArgs"/> that describes the changes that were made to the <see cref="ViewModel"/>.</param>
		private void NewButton_SelectedChanged(object sender, EventArgs e)
		{
			// Only selections made by the user after construction write to the view model.
			// Deselect events are ignored.
			if (_isComplete && !_isNotifyingChildren)
				if (sender is MultiStateListItem button && button.IsSelected)
				{
					_selectionPropertyInfo.SetValue(ViewModel, button.Value);
					// This deselects the other items; the flag inside blocks re-entry here.
					InitCurrentState();
				}
		}

		/// <summary>
		/// Update if one of our specific properties is changed.
		/// </summary>
		private void PropertyChanged(string propertyName)
		{
			// Collection Changes
			if (propertyName == _availableChoicesPropertyInfo.Name)
			{
				// A replaced collection instance is rebound, and buttons are rebuilt only when it
				// differs from the last one.
				SetInputResponsiveness();
				InitCurrentState();
			}

			// Selection Changes
			if (propertyName == _selectionPropertyInfo.Name)
			{
				InitCurrentState();
			}
		}

	    /// <summary>
	    /// Dispose the MSL and dispose it from existence.
	    /// </summary>
	    protected override void Dispose( bool disposing )
		{
			if ( disposing )
			{
				// Subscriptions are disposed first so no view-model notification reaches buttons
				// that are being torn down.
				NotifyPropertyChanges.Dispose();
				if (_availableChoicesList is not null)
					_availableChoicesList.CollectionChanged -= AvailableChoicesList_CollectionChanged;
				// Clean up the button memory.
				while ( items.Count > 0 )
				{
					MultiStateListItem toRemove = items[ 0 ];
					items.Remove( toRemove );
					toRemove.SafeRemove();
					toRemove.SelectedChanged -= NewButton_SelectedChanged;
					toRemove.Dispose();
				}
			}
			base.Dispose( disposing );
		}
    }

}
