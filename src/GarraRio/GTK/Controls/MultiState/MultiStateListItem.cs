using System;
using Gtk;
using Velbebex.MVVM.Base;

namespace GarraRio.GTK.Controls.MultiState
{
	/// <summary>
	/// Creates a button intended for use in <see cref="MultiStateListRow{TViewModel}"/>.
	/// This button does not bind to a view model, or property of a view model, but instead stores a string value and
	/// fires the <see cref="MultiStateButton{TViewModel}.SelectedChanged"/> event when the button is pressed.
	/// This version supports a two-tone (light text on dark) design.
	/// </summary>
	public class MultiStateListItem : MultiStateButton<ViewModelBase>
	{
		/// <summary>
		/// Create a new <see cref="MultiStateListItem"/>.
		/// </summary>
		/// <param name="itemValue">The value of the item. This value will be either used as the button's visible <see cref="IconButton.Label"/> or passed through the resourceIdFormat before being used as the <see cref="IconButton.Label"/></param>
		/// <param name="resourceIdFormat">
		///		Describes how to use <see cref="itemValue"/> to determine the resourceId.
		///		For example, if the localisation system expects resource names like "timebase_10_ms", then format would be "timebase_{0}_ms". "{0}" indicates a value substitution.
		///		Leave this value as null to use the raw value of <see cref="itemValue"/> 
		/// </param>
		/// <param name="useResourceIdFormat">Boolean indicating if Labels should be retrieved from the localisation system or not.</param>
		/// <param name="isFirst">Boolean indicating whether this is the first child in a collection.</param>
		/// <param name="isLast">Boolean indicating whether this is the last child in a collection.</param>
		/// <param name="orientation">Whether this button is being used in a horizontal or vertical collection.</param>
		/// <param name="iconWidth">The width of the inner icon.</param>
		/// <param name="iconHeight">The height of the inner icon.</param>
		/// <param name="fixedSize">Whether this button is being used in a collection with a fixed size.</param>
		/// <param name="titleMargin">Left and right margins to indent the title text in pixels.</param>
		public MultiStateListItem(string itemValue
			, string resourceIdFormat = null
			, bool useResourceIdFormat = true
			, bool isFirst = false
			, bool isLast = false
			, MultiStateListOrientation orientation = MultiStateListOrientation.Horizontal
			, int iconWidth = -1
			, int iconHeight = -1
			, bool fixedSize = true
			, int titleMargin = 0
		) : base(null, null, null, GetResourceString(itemValue, resourceIdFormat, useResourceIdFormat), isFirst, isLast, false, false, false, false, iconWidth, iconHeight, fixedSize, orientation, isLocalized:  true, titleMargin)
		{
			// Value always keeps the raw item value, even when the label shown comes from a
			// resource.
			Value = itemValue;
		}

		/// <summary>
		/// Create a new <see cref="MultiStateListItem"/>.
		/// </summary>
		/// <param name="itemValue">The value of the item. This value will be either used as the button's visible <see cref="IconButton.Label"/> or passed through the resourceIdFormat before being used as the <see cref="IconButton.Label"/></param>
		/// <param name="isLeft">Boolean indicating if this button doesn't share a left border with another <see cref="MultiStateListItem"/>.</param>
		/// <param name="isRight">Boolean indicating if this button doesn't share a right border with another <see cref="MultiStateListItem"/>.</param>
		/// <param name="isTop">Boolean indicating if this button doesn't share a top border with another <see cref="MultiStateListItem"/>.</param>
		/// <param name="isBottom">Boolean indicating if this button doesn't share a bottom border with another <see cref="MultiStateListItem"/>.</param>
		/// <param name="resourceIdFormat">
		///		Describes how to use <see cref="itemValue"/> to determine the resourceId.
		///		For example, if the localisation system expects resource names like "timebase_10_ms", then format would be "timebase_{0}_ms". "{0}" indicates a value substitution.
		///		Leave this value as null to use the raw value of <see cref="itemValue"/> 
		/// </param>
		/// <param name="useResourceIdFormat">Boolean indicating if Labels should be retrieved from the localisation system or not.</param>
		/// <param name="isFirst">Boolean indicating whether this is the first child in a collection.</param>
		/// <param name="isLast">Boolean indicating whether this is the last child in a collection.</param>
		/// <param name="orientation">Whether this button is being used in a horizontal or vertical collection.</param>
		/// <param name="iconWidth">The width of the inner icon.</param>
		/// <param name="iconHeight">The height of the inner icon.</param>
		/// <param name="fixedSize">Whether this button is being used in a collection with a fixed size.</param>
		/// <param name="titleMargin">Left and right margins to indent the title text in pixels.</param>
		public MultiStateListItem(string itemValue
			, bool isLeft
			, bool isRight
			, bool isTop
			, bool isBottom
			, string resourceIdFormat = null
			, bool useResourceIdFormat = true
			, bool isFirst = false
			, bool isLast = false
			, MultiStateListOrientation orientation = MultiStateListOrientation.Horizontal
			, int iconWidth = -1
			, int iconHeight = -1
			, bool fixedSize = true
			, int titleMargin = 0
		) : base(null, null, null, GetResourceString(itemValue, resourceIdFormat, useResourceIdFormat), isFirst, isLast, isLeft, isRight, isTop, isBottom, iconWidth, iconHeight, fixedSize, orientation, isLocalized: true, titleMargin)
		{
			// Value is the string written to the view model on selection, not the label.
			Value = itemValue;
		}

		/// <summary>
		/// Get the string value of this item.
		/// </summary>
		public string Value { get; }

		/// <summary>
		/// Ensures that our own internal state machine, <see cref="MultiStateButton{TViewModel}.IsSelected"/> is updated when the button is pressed.
		/// </summary>
		protected override void OnClicked()
		{
			// Selection is set before base handling, so SelectedChanged observers already see
			// IsSelected as true. Clicking a selected item leaves it selected; it does not toggle
			// off.
			IsSelected = true;
			base.OnClicked();
		}

		/// <summary>
		/// Gets a resourceString from a given itemValue and resourceIdFormat, if they provide a resource id. Otherwise, returns null;
		/// </summary>
		/// <param name="itemValue">The string item value. Can be null (contains no resource id available)</param>
		/// <param name="resourceIdFormat">A string format containing a substitution placeholder (e.g. {0}).</param>
		/// <param name="useResourceIdFormat">if true, indicates that a resource id should be provided. If so, the method will return an empty Resource prepended to the itemValue if the resource will will be substituted, or null if it will not be.</param>
		private static string GetResourceString( string itemValue, string resourceIdFormat, bool useResourceIdFormat )
		{
			// Returns null when resource lookup is off or the value is null, so the label argument
			// reaching the base constructor is null.
			if ( useResourceIdFormat && itemValue is not null )
			{
				if ( resourceIdFormat is not null )
				{
					try
					{
						// For example "timebase_{0}_ms" with "10" gives "timebase_10_ms". A format
						// without a placeholder returns itself unchanged, so it falls through to
						// the prefixed raw value.
						string formattedValue = string.Format( resourceIdFormat , itemValue );
						if ( !formattedValue.Equals( resourceIdFormat ) )
							return formattedValue;
					}
					catch (FormatException)
					{	// If the resourceIdFormat is invalid, use the itemValue in place.
						// A malformed format such as "{x" makes string.Format throw, and the
						// unprefixed raw value is used instead.
						return itemValue;
					}
				}
				// The "{}" prefix is put in front of itemValue whenever there is no format or the
				// format did not change the value.
				return "{}" + itemValue;
			}
			return null;
		}
	}
}
