using System;
using System.Collections.Generic;
using System.Linq.Expressions;
using System.Reactive.Linq;
using System.Reflection;
using System.Windows.Input;
using Gtk;
using Velbebex.MVVM.Base;
using Velbebex.MVVM.GTK;
using Velbebex.MVVM.Interfaces;
using Velbebex.MVVM.IoC;
using GarraRio.GTK.Controls.Themed;
using GarraRio.GTK.Helpers.Theme;
using GarraRioViews;

#nullable enable

namespace GarraRio.GTK.Controls.MultiState
{
		/// <summary>
		/// A custom implementation of <see cref="ThemedImageLabelButton"/> that adds the proper binding for use in <see cref="ButtonPanel{TViewModel}"/>.
		/// </summary>
		/// <typeparam name="TViewModel">The ViewModel type that the button will be bound to.</typeparam>
		public class MultiStateThemedImageLabelButton<TViewModel> : ThemedImageLabelButton where TViewModel : ViewModelBase
		{
				#region Members - Private / Readonly
				private readonly ISynchronizer synchronizer = VelbebexIoC.Default.Resolve<ISynchronizer>(VelbebexIoC.DefaultInstanceName);
				private readonly bool isInverted;
				private readonly int cornerRadius;
				private readonly bool isFirstChild;
				private readonly bool isLastChild;
				private readonly bool isHorizontalOrientation;
				#endregion
				#region Ctor & Dtor
				/// <summary>
				/// Creates a new <see cref="MultiStateThemedImageLabelButton{TViewModel}"/> that is bound to a property on a given ViewModel.
				/// </summary>
				/// <param name="vm">The ViewModel that contains a property with name <paramref name="isSelectedExpression"/></param>
				/// <param name="cmd">A command to that can be used to interact with the button</param>
				/// <param name="isSelectedExpression">An expression that represents the name of the property that contains the boolean indicating if this button is selected / is well described by a given state.</param>
				/// <param name="labelResourceId">The resource ID of the label to be displayed on this button.</param>
				/// <param name="imageResourceId">The resource ID of the image to be displayed on this button.</param>
				/// <param name="labelPosition">Where this button's label should be Positioned.</param>
				/// <param name="isInverted">if true, the button style is inverted and will act as a background to a <see cref="ButtonPanel{TViewModel}"/>.</param>
				/// <param name="width">The width of the button.</param>
				/// <param name="height">The height of the button.</param>
				/// <param name="gridVerticalAlign">Sets the vertical Alignment of the button widget</param>
				/// <param name="gridHorizontalAlign">Sets the horizontal Alignment of the button widget</param>
				/// <param name="isFirstChild">whether this button is the first in a collection of buttons.</param>
				/// <param name="isLastChild">whether this button is the last in a collection of buttons.</param>
				/// <param name="isHorizontalOrientation">whether this button is part of a horizontal or vertical collection. For example, a the list of setoints on an emissions test control is vertical, and the toggle button is horizontal.</param>
				public MultiStateThemedImageLabelButton( TViewModel vm , ICommand? cmd , Expression<Func<TViewModel , bool>>? isSelectedExpression , string? labelResourceId , string? imageResourceId , PositionType labelPosition , bool isInverted , int width = -1, int height= -1  , Align gridVerticalAlign = Align.Center, Align gridHorizontalAlign = Align.Center, bool isFirstChild = true, bool isLastChild = true, bool isHorizontalOrientation = true) 
						: base(labelResourceId , imageResourceId , labelPosition , isInverted, width, height, gridVerticalAlign , gridHorizontalAlign, 0, 0, "mediumFont")
				{
						// Member variables.
						this.isFirstChild = isFirstChild;
						this.isLastChild = isLastChild;
						this.isHorizontalOrientation = isHorizontalOrientation;
						this.isInverted = isInverted;
						// One corner radius is used for every rounded corner of the group.
						cornerRadius = NumericConstants.SmallPrecision;

						// Bindings.
						// Bind the command to the button.
						if (cmd != null)
								Disposable.Add( this.AttachObserver( cmd ) );

						// Bind the ViewModel property to the button.
						if ( vm != null && isSelectedExpression != null )
						{
								// The selection expression must be a direct member access; any
								// other form throws InvalidCastException.
								PropertyInfo? selectedProperty = ( ( MemberExpression )isSelectedExpression.Body ).Member as PropertyInfo;
								if ( selectedProperty != null )
								{
										// The initial state is read directly, because the
										// subscription only reports later changes.
										Selected = ( bool )selectedProperty.GetValue( vm )!;
										Disposable.Add( vm.WhenPropertyChanged
												.Where( x => x.Equals( selectedProperty.Name ) )
												.ObserveOn( synchronizer.MainScheduler )
												.Subscribe( x =>
												{
														// Notifications queued on the main scheduler can
														// arrive after the view model is disposed; reading
														// it then is skipped.
														if (!vm.IsDisposed)
														{
																IsSelected = ( bool )selectedProperty.GetValue( vm )!;
																OnStateChanged( State );
														}
												}) );
								}
						}

						// Styling uses Selected as it is after the binding above, so the CSS class
						// reflects the initial state.
						applyStyling();
				}
				#endregion
				#region Methods - Private

				private string GetSpecificStyle()
				{
						// Horizontal groups draw a top border and vertical groups a left border.
						// The right and bottom borders are always 1px, so neighbouring buttons do
						// not draw doubled lines.
						int borderSpace = ( IsHorizontalOrientation ) ? 1 : 0;
						int borderSpaceVertical = ( !IsHorizontalOrientation ) ? 1 : 0;

						bool isLonePiece = IsFirstChild && IsLastChild;

						// The radii follow CSS order: top-left, top-right, bottom-right,
						// bottom-left. A lone button rounds all four corners. A horizontal first
						// button rounds its left side, and a vertical one rounds its top.
						string firstChildstring = isLonePiece ? $"{cornerRadius}px {cornerRadius}px {cornerRadius}px {cornerRadius}px" : IsHorizontalOrientation ? $"{cornerRadius}px 0px 0px {cornerRadius}px" : $"{cornerRadius}px {cornerRadius}px 0px 0px";
						string lastChildString = isLonePiece ? $"{cornerRadius}px {cornerRadius}px {cornerRadius}px {cornerRadius}px" : IsHorizontalOrientation ? $"0px {cornerRadius}px {cornerRadius}px 0px" : $"0px 0px {cornerRadius}px {cornerRadius}px";
						return CssStyle
								// Change widths & corner radius.
								.Replace( "BORDER_TOP_WIDTH_VALUE" , borderSpace.ToString() )
								.Replace( "BORDER_LEFT_WIDTH_VALUE" , borderSpaceVertical.ToString() )
								.Replace( "FIRST_BORDER_CORNER_RADIUS_VALUE" , firstChildstring )
								.Replace( "LAST_BORDER_CORNER_RADIUS_VALUE" , lastChildString );
				}

				private void applyStyling()
				{
						// The first flag wins. A lone button with both flags set gets the
						// first-child class, which has full borders and its own radius.
						string[] classList = {
								( IsFirstChild ? "msb_button_firstchild" : ( IsLastChild ? "msb_button_lastchild" : "ptib_button" ) ) ,
								( Selected ? "ptib_selected" : NormalClass ) ,
								"velbebex_medium_font_size"
						};

						var substitutionEngine = new VariableSubstitutionEngine();
						// The disabled pseudo-class has a different name on older GTK, so a
						// version mapping chooses the selector text.
						substitutionEngine.Define(
								"disabled" ,
								new List<VariableMapping>
								{
										new VariableMapping( new GtkVersion( 3 , 18 ) , "insensitive" ) ,
										new VariableMapping( null , "disabled" )
								} );

						var itemTheme = new ThemeCssProvider( GetSpecificStyle() , substitutionEngine );
						itemTheme.ThemeWidget( this , classList , false );
						Disposable.Add( itemTheme );
				}
				#endregion
				#region Members - Virtual
				/// <summary>
				/// Inversion swaps which role is fg and which is bg, so the theme colour names keep
				/// their meaning. Quadruple braces leave a double-brace placeholder for the theme
				/// provider after interpolation.
				/// </summary>
				protected virtual string CssStyle => $@"
@define-color ptib_{(isInverted ? "bg" : "fg")}_normal {{{{MultiStateNormalForegroundColor}}}};
@define-color ptib_{(isInverted ? "bg" : "fg")}_pressed {{{{MultiStatePressedForegroundColor}}}};
@define-color ptib_{(isInverted ? "bg" : "fg")}_disabled {{{{MultiStateDisabledForegroundColor}}}};
@define-color ptib_{(isInverted ? "bg" : "fg")}_selected {{{{MultiStateSelectedForegroundColor}}}};
@define-color ptib_{(isInverted ? "bg" : "fg")}_hover {{{{MultiStateHoverForegroundColor}}}};

@define-color ptib_{(isInverted ? "fg" : "bg")}_normal {{{{MultiStateNormalBackgroundColor}}}};
@define-color ptib_{(isInverted ? "fg" : "bg")}_pressed {{{{MultiStatePressedBackgroundColor}}}};
@define-color ptib_{(isInverted ? "fg" : "bg")}_disabled {{{{MultiStateDisabledBackgroundColor}}}};
@define-color ptib_{(isInverted ? "fg" : "bg")}_selected {{{{MultiStateSelectedBackgroundColor}}}};
@define-color ptib_{(isInverted ? "fg" : "bg")}_hover {{{{MultiStateHoverBackgroundColor}}}};
@define-color grid_lines {{{{MultiStateNormalBorderColor}}}};

.ptib_button {{
  border-color: @grid_lines;
  border-top-width: BORDER_TOP_WIDTH_VALUEpx;
  border-bottom-width: 1px;
  border-right-width: 1px;
  border-left-width: BORDER_LEFT_WIDTH_VALUEpx;
  border-style: solid;
  padding: 4px;
}}

.ptib_selected {{
  border-color: @grid_lines;
  border-top-width: BORDER_TOP_WIDTH_VALUEpx;
  border-bottom-width: 1px;
  border-right-width: 1px;
  border-left-width: BORDER_LEFT_WIDTH_VALUEpx;
  border-style: solid;
  padding: 4px;
  color: @ptib_fg_selected;
  background-color: @ptib_bg_selected;
}}

.ptib_selected:hover {{
  color: @ptib_fg_hover;
  background-color: @ptib_bg_hover;
  background-image: none;
}}

.ptib_selected:active,
.ptib_selected:active * {{
  color: @ptib_fg_pressed;
  background-color: @ptib_bg_pressed;
  background-image: none;
}}

.ptib_button:hover,
.ptib_button:hover *{{
  color: @ptib_fg_hover;
  background-color: @ptib_bg_hover;
  background-image: none;
}}

.ptib_button:active,
.ptib_button:active * {{
  color: @ptib_fg_pressed;
  background-color: @ptib_bg_pressed;
  background-image: none;
}}

.ptib_button:{{{{$disabled}}}},
.ptib_button:{{{{$disabled}}}} * {{
  color: @ptib_fg_disabled;
  background-color: @ptib_bg_disabled;
  background-image: none;
}}

.msb_button_firstchild  {{
  border-color: @grid_lines;
  border-top-width: 1px;
  border-bottom-width: 1px;
  border-right-width: 1px;
  border-left-width: 1px;
  border-style: solid;
  border-radius: FIRST_BORDER_CORNER_RADIUS_VALUE;
  padding: 4px;
}}

.msb_button_lastchild {{
  border-color: @grid_lines;
  border-top-width: BORDER_TOP_WIDTH_VALUEpx;
  border-bottom-width: 1px;
  border-right-width: 1px;
  border-left-width: BORDER_LEFT_WIDTH_VALUEpx;
  border-style: solid;
  padding: 4px;
  border-radius: LAST_BORDER_CORNER_RADIUS_VALUE;
}}";
				#endregion
				#region Properties - Public
				public bool IsFirstChild => isFirstChild;
				public bool IsLastChild => isLastChild;
				public bool IsHorizontalOrientation => isHorizontalOrientation;
				#endregion
		}
}
