/*
 * A thin drag handle whose PopupRelation fixes the axes it tracks and the cursor it shows on
 * hover. A left-button press records the pointer position and raises Grabbed. Each motion while
 * grabbed raises Dragged with the offset from that press point, zeroed on any untracked axis.
 * Releasing the button, or calling ForceRelease, ends the grab and raises Released.
 */
using System;
using Velbebex.Common.Types.Drawing;
using Velbebex.Services.PopupService;

namespace GarraRio.GTK.Controls;

public class GrabBox : TransparentEventBox
{
	#region Fields
	/// <summary>
	/// Whether X movement is reported; a relation may set both this flag and _verticalOffset.
	/// </summary>
	private readonly bool _horizontalOffset;
	private readonly bool _verticalOffset;
	private readonly string _cursorType;
	#endregion

	#region Model Properties
	private bool _grabValue;
	#endregion

	#region ViewModel Model members
	private double _xPosition;
	private double _yPosition;
	#endregion

	#region Constructors
	public GrabBox(Velbebex.Services.PopupService.PopupRelation relation)
	{
		_horizontalOffset = relation.IsHorizontal();

		if (_horizontalOffset)
		{
			HeightRequest = 5;
			Vexpand = true;
		}

		_verticalOffset = relation.IsVertical();

		if (_verticalOffset)
		{
			WidthRequest = 5;
			Hexpand = true;
		}

		// Corner relations get diagonal resize cursors, centre relations single-axis ones,
		// Dockable the move cursor, and any other relation the default cursor.
		switch (relation)
		{
			case Velbebex.Services.PopupService.PopupRelation.BottomLeft:
			case Velbebex.Services.PopupService.PopupRelation.TopRight:
				_cursorType = "nwse-resize";
				break;
			case Velbebex.Services.PopupService.PopupRelation.BottomRight:
			case Velbebex.Services.PopupService.PopupRelation.TopLeft:
				_cursorType = "nesw-resize";
				break;
			case Velbebex.Services.PopupService.PopupRelation.LeftCenter:
			case Velbebex.Services.PopupService.PopupRelation.RightCenter:
				_cursorType = "ew-resize";
				break;
			case Velbebex.Services.PopupService.PopupRelation.BottomCenter:
			case Velbebex.Services.PopupService.PopupRelation.TopCenter:
				_cursorType = "ns-resize";
				break;
			case Velbebex.Services.PopupService.PopupRelation.Dockable:
				_cursorType = "move";
				break;
			default:
				_cursorType = DefaultCursor;
				break;
		}
	}
	#endregion

	public event Action<SizeF> Dragged;
	public event Action Grabbed;
	public event Action Released;

	/// <summary>
	/// Raises Released even when no grab is in progress, unlike a button release.
	/// </summary>
	public void ForceRelease()
	{
		_grabValue = false;
		Released?.Invoke();
	}

	private const string DefaultCursor = "default";

	protected override bool OnButtonPressEvent(Gdk.EventButton evnt)
	{
		// Ignores presses while insensitive, while a grab is already held, or from any button
		// other than the primary one.
		if (!Sensitive || _grabValue || evnt.Button != 1)
		{
			return base.OnButtonPressEvent(evnt);
		}

		_grabValue = true;

		// Offsets in OnMotionNotifyEvent are measured from this press point.
		_xPosition = evnt.X;
		_yPosition = evnt.Y;

		Grabbed?.Invoke();

		return base.OnButtonPressEvent(evnt);
	}

	protected override bool OnMotionNotifyEvent(Gdk.EventMotion evnt)
	{
		if (Sensitive && _grabValue)
		{
			// Example: a press at (10, 4) followed by motion to (25, 2) with only horizontal
			// tracking gives an offset of (15, 0).
			var xOffset = _horizontalOffset ? (float)(evnt.X - _xPosition) : 0;
			var yOffset = _verticalOffset ? (float)(evnt.Y - _yPosition) : 0;

			Dragged?.Invoke(new SizeF(xOffset, yOffset));
		}

		// Returning false lets the motion event continue to propagate.
		return false;
	}

	protected override bool OnButtonReleaseEvent(Gdk.EventButton evnt)
	{
		if (_grabValue)
		{
			_grabValue = false;
			Released?.Invoke();
		}

		return base.OnButtonReleaseEvent(evnt);
	}

	protected override bool OnEnterNotifyEvent(Gdk.EventCrossing evnt)
	{
		if (Sensitive)
		{
			SetCustomCursor(_cursorType);
		}
		return base.OnEnterNotifyEvent(evnt);
	}

	protected override bool OnLeaveNotifyEvent(Gdk.EventCrossing evnt)
	{
		if (Sensitive)
		{
			SetCustomCursor(DefaultCursor);
		}
		return base.OnLeaveNotifyEvent(evnt);
	}

	private void SetCustomCursor(string cursorName)
	{
		// The GDK window exists only once the widget is realized; until then the cursor is left
		// unchanged.
		if (Window is null)
		{
			return;
		}

		Window.Cursor = new Gdk.Cursor(Window.Display, cursorName);
	}
}
