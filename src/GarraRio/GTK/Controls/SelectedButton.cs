/*
 * A Button with a selection flag. Subclasses style it through virtual hooks, which the base
 * constructor calls before any subclass constructor body runs.
 */
using System;
using Gtk;

namespace GarraRio.GTK.Controls;

public class SelectedButton : Button
{
	protected bool Selected;

	public event EventHandler SelectedChanged;

	public SelectedButton()
		: this((string)null)
	{
	}

	public SelectedButton(string stockId)
		: base(stockId)
	{
		InitializeSelection();
	}

	private void InitializeSelection()
	{
		Initialize();
		UpdateButtonSelectedStylePerFlag(Selected);
	}

	public bool IsSelected
	{
		get
		{
			return Selected;
		}
		set
		{
			if (Selected != value)
			{
				Selected = value;
				OnStateChanged(base.State);
				UpdateButtonSelectedStylePerFlag(Selected);
			}
			// The event and the hook fire on every assignment, even when the value has not
			// changed.
			SelectedChanged?.Invoke(this, EventArgs.Empty);
			IsSelectedPropertyChange();
		}
	}

	protected virtual void Initialize()
	{
	}

	protected virtual void IsSelectedPropertyChange()
	{
	}

	protected virtual void UpdateButtonSelectedStylePerFlag(bool isSelected)
	{
	}
}
