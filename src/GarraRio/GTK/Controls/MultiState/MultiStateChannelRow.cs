using System;
using System.Collections.ObjectModel;
using System.Linq.Expressions;
using Gtk;
using Velbebex.MVVM.Base;

namespace GarraRio.GTK.Controls.MultiState
{
	/// <summary>
	/// Creates a list of buttons that is bound to the value of one field or property in a given ViewModel. The buttons represent a set of choices, where only one can be selected at a time.
	/// </summary>
	/// <typeparam name="TViewModel">the type of the ViewModel containing all of the data.</typeparam>
	public class MultiStateChannelRow<TViewModel> : MultiStateListRow<TViewModel> where TViewModel : ViewModelBase
	{
		/// <summary>
		/// widthInChildren defaults to 999 here, so channel buttons stay in one line unless there
		/// are more than 999. Icon sizes are -1, fixed size is on and the title margin is 0.
		/// </summary>
		public MultiStateChannelRow(TViewModel viewModel
			, Expression<Func<TViewModel, string>> currentSelectionExpression
			, Expression<Func<TViewModel, ObservableCollection<string>>> availableChoicesExpression
			, string buttonTextLocalisationFormat = null
			, Func<int, string, string> getButtonTextFunction = null
			, MultiStateListOrientation orientation = MultiStateListOrientation.Horizontal
			, Func<int, string, bool, bool, MultiStateListItem> buttonCreateAction = null
			, bool automaticallyFill = true
			, int widthInChildren = 999
			, bool columnHomogeneous = true) : base(viewModel, currentSelectionExpression, availableChoicesExpression, buttonTextLocalisationFormat, getButtonTextFunction, orientation, buttonCreateAction, automaticallyFill, widthInChildren, -1,-1,true,columnHomogeneous,0)
		{
		}

		/// <summary>
		///		Implements <see cref="MultiStateListRow{TViewModel}.CreateNewButton(int, string, bool, bool, bool, bool, bool, bool)"/>, the overload the row's own layout calls, to ensure that buttons are appropriately sized.
		/// </summary>
		protected override MultiStateListItem CreateNewButton( int buttonIndex, string choice, bool isFirst, bool isLast, bool isLeft, bool isRight, bool isTop, bool isBottom )
		{
			MultiStateListItem newButton = base.CreateNewButton( buttonIndex , choice , isFirst , isLast , isLeft , isRight , isTop , isBottom );
			// A fixed request of 26 pixels keeps channel buttons narrow and the same width.
			newButton.WidthRequest = 26;
			return newButton;
		}

	}
}
