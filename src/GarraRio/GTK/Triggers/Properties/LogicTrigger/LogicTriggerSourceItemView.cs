using System.Linq.Expressions;
using System.Reactive.Disposables;
using GarraRio.GTK.Controls;
using GarraRioViews;
using Velbebex.MVVM.Base;
using Velbebex.MVVM.GTK;
using Velbebex.MVVM.GTK.Binding;
using Velbebex.ViewModels.Triggers.Properties.LogicTrigger;
using Gtk;

namespace GarraRio.GTK.Triggers.Properties.LogicTrigger;

/// <summary>
/// Logic trigger source item.
/// </summary>
public class LogicTriggerSourceItemView : ToggleFixedTextButton
{
	/// <summary>
	/// View model.
	/// </summary>
	private readonly LogicTriggerSourceItemViewModel _vm;

	/// <summary>
	/// Container for bindings defined in this object.
	/// </summary>
	private readonly CompositeDisposable _viewBindings = [];

	#region Constructor

	/// <summary>
	/// Constructor.
	/// </summary>
	/// <param name="vm">View model.</param>
	public LogicTriggerSourceItemView(LogicTriggerSourceItemViewModel vm)
		: base(keepWidth: true, keepHeight: true)
	{
		// A toggle button for one channel. Its pressed state follows Included and its text follows
		// ChannelName.
		_vm = vm;
		CreateView();
		BindViewModel();
		_vm.Invalidate();
	}

	#endregion

	#region Private

	/// <summary>
	/// Creates widgets on user interface.
	/// </summary>
	private void CreateView()
	{
		Hexpand = true;
		Vexpand = true;
		Halign = Align.Fill;
		Valign = Align.Fill;
		Margin = 2;
		HeightRequest = 22;
		// Long channel names are shortened in the middle, and the font shrinks within the two set
		// sizes before that happens.
		Ellipsize = Pango.EllipsizeMode.Middle;
		MaxFontSize = FontSizeVariables.MediumFontSize;
		MinFontSize = FontSizeVariables.ExtraSmallFontSize;
		WidthRequest = 51;
	}

	/// <summary>
	/// Binds view-model to the view.
	/// </summary>
	private void BindViewModel()
	{
		_viewBindings.Add(_vm.AttachMethodUp(
			() => _vm.Included,
			SetIncluded
		));
		_viewBindings.Add(_vm.AttachMethodUp(
			() => _vm.ChannelName,
			SetLabel
		));
		// Each click is forwarded to the view model's Toggle. The pressed state then comes back
		// through Included.
		_viewBindings.Add(this.AttachObserver(_vm.Toggle));
	}

	/// <summary>
	/// Dispose override.
	/// </summary>
	/// <param name="disposing">Is disposing.</param>
	protected override void Dispose(bool disposing)
	{
		if (disposing)
		{
			_viewBindings.Dispose();
		}
		base.Dispose(disposing);
	}

	/// <summary>
	/// Sets included.
	/// </summary>
	/// <param name="isIncluded">Is included.</param>
	private void SetIncluded(bool isIncluded)
	{
		// Keeps the button's selected look in step with the view model when Included changes from
		// outside the button.
		ToggleSelected(isIncluded);
	}

	/// <summary>
	/// Sets Label.
	/// </summary>
	/// <param name="label">Label.</param>
	private void SetLabel(string label)
	{
		Label = label;
	}

	#endregion
}
