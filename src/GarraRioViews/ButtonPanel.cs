/*
 * Keeps buttons in one row of a grid whose rows and columns are all the same size, with a list
 * that holds them in on-screen order. CreateButton builds a MultiStateButton bound to the view
 * model and hands it to AddButton. AddButton either appends the button to the right of the last
 * one or, for an index inside the list, rebuilds the whole row in list order. Removal detaches a
 * button and drops it from the list, disposing it unless told not to.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Linq.Expressions;
using System.Windows.Input;
using Gtk;
using Velbebex.MVVM.Base;
using Velbebex.MVVM.GTK;
using GarraRio.GTK.Controls.MultiState;
using GarraRio.GTK.Helpers.Extensions;

namespace GarraRioViews
{
	/// <summary>
	/// A container to hold a collection of buttons in the same style as <see cref="MultiStateButton{TViewModel}"/> buttons.
	/// </summary>
	/// <typeparam name="TViewModel">The type of View Model that all the controls are bound to.</typeparam>
	internal class ButtonPanel<TViewModel> : EventBox where TViewModel : ViewModelBase
	{
		#region Ctor & Dtor
		public ButtonPanel(TViewModel viewModel)
		{
			this.viewModel = viewModel;
			grid = new Grid {ColumnHomogeneous = true, RowHomogeneous = true};
			Child = grid;
		}
		#endregion
		#region Methods - Public
		public Button CreateButton( ICommand command, Expression<Func<TViewModel, bool>> isSelectedExpression, string label = null, int index = -1, bool isFirst = false, bool isLast = false, int iconWidth = -1, int iconHeight = -1, bool fixedSize = false, bool useLegacyTitleScaling = true )
		{
			MultiStateButton<TViewModel> button = new MultiStateButton<TViewModel>( viewModel , command , isSelectedExpression , label , isFirst , isLast , false , false , true , true , iconWidth , iconHeight , fixedSize , MultiStateListOrientation.Horizontal , useLegacyTitleScaling , 0 );

			AddButton( index , button );

			return button;
		}
		#endregion
		#region Methods - Protected & Internal
		internal virtual void AddButton(int index, Button button)
		{
			// The first button goes in column 0 whatever index was passed, because there is no
			// neighbour yet to attach it next to.
			if ( grid.Children.Length == 0 )
			{
				grid.Attach( button , 0 , 0 , 1 , 1 );
				buttons.Add( button );
				return;
			}

			// An index of -1, or one at or past the count, appends instead. For example, with 3
			// buttons and index 1, the new button enters the list at position 1 and every button
			// is reattached left to right, so it lands in the second column.
			if ( index > -1 && index < buttons.Count )
			{
				buttons.Insert( index , button );

				foreach ( Widget widget in grid.Children )
				{
					grid.Remove( widget );
				}

				Button previous = null;

				foreach ( Button current in this.buttons )
				{
					if ( previous == null )
					{
						grid.Attach( current , 0 , 0 , 1 , 1 );
					}
					else
					{
						grid.AttachNextTo( current , previous , PositionType.Right , 1 , 1 );
					}

					previous = current;
				}
			}
			else
			{
				// Last() throws on an empty list, so this path expects the list to hold the
				// buttons that are in the grid.
				Button last = this.buttons.Last();
				grid.AttachNextTo( button, last, PositionType.Right, 1, 1 );
				buttons.Add( button );
			}
		}
		#endregion
		#region Methods - Removal
		public bool RemoveButton(Button button, bool dispose = true)
		{
			int i = buttons.IndexOf( button );
			// IndexOf gives -1 for a button not held by the panel, so false is returned and
			// nothing changes.
			return i >= 0 && RemoveButtonInternal( i , dispose );
		}

		public bool RemoveButtonAt(int index, bool dispose = true)
		{
			return index >= 0 && index < buttons.Count && RemoveButtonInternal( index , dispose );
		}

		private bool RemoveButtonInternal(int i, bool dispose)
		{
			Button button = buttons[ i ];

			// Passing dispose as false leaves the caller owning the detached button.
			button.SafeRemove();

			if (dispose)
			{
				button.Dispose();
			}

			buttons.RemoveAt( i );
			return true;
		}
		#endregion
		public void AddWidget(Gtk.Widget widget) => throw new InvalidOperationException();

		public bool ColumnHomogeneous
		{
			get => grid.ColumnHomogeneous;
			set => grid.ColumnHomogeneous = value;
		}

		protected virtual bool IsHorizontal => isHorizontal;

		/// <summary>
		/// Hides EventBox.Children so callers get the grid's children, the buttons, rather than the
		/// grid itself.
		/// </summary>
		public new Gtk.Widget[] Children => grid.Children;

		protected override void Dispose( bool disposing )
		{
			if ( disposing )
			{
				// Only buttons still in the list are disposed, so ones removed earlier with
				// dispose false stay alive.
				foreach ( Button button in buttons )
				{
					button.Dispose();
				}
			}

			base.Dispose( disposing );
		}
		#region Members
		protected readonly TViewModel viewModel;
		protected readonly Grid grid;
		protected IList<Button> buttons = new List<Button>();
		private readonly bool isHorizontal = true;
		#endregion
	}
}
