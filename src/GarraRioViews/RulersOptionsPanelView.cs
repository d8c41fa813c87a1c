/*
 * Builds the rulers options panel by asking the IoC view locator for views of three child view
 * models, stacking them in a vertical box wrapped in a ThemedSlider and setting that as the panel
 * content. The constructor runs layout, then title localization, then Invalidate on the view
 * model. Every widget and subscription created along the way is collected in one
 * CompositeDisposable that is released on Dispose.
 */
using Gtk;
using Velbebex.MVVM.GTK;
using Velbebex.MVVM.IoC;
using Velbebex.MVVM.ViewLocation;
using Velbebex.ViewModels.OptionsPanel;
using Velbebex.ViewModels.Rulers;
using GarraRio.GTK.Controls.Themed;
using System.Reactive.Disposables;

namespace GarraRioViews;

internal sealed class RulersOptionsPanelView : OptionsPanelViewBase<RulersOptionsPanelViewModel>
{
    private readonly RulersOptionsPanelViewModel rulersViewModel;

    private readonly IViewLocator viewLocator;

    private readonly CompositeDisposable disposables = new CompositeDisposable();

    public RulersOptionsPanelView(RulersOptionsPanelViewModel viewModel) : base(viewModel, false)
	{
		rulersViewModel = viewModel;
		// The locator must be resolved before BuildLayout, which uses it to create all three child
		// views.
		viewLocator = VelbebexIoC.Default.Resolve<IViewLocator>(VelbebexIoC.DefaultInstanceName);
		BuildLayout();
		BindLocalization();
		// Invalidate runs last, once the child views and the title binding already exist.
		rulersViewModel.Invalidate();
	}

	protected override void Dispose(bool disposing)
	{
        if (disposing)
        {
            disposables.Dispose();
        }
        base.Dispose(disposing);
	}
    
    private void BuildLayout()
	{
        Box box = new Box(Orientation.Vertical, 0) { Valign = Align.Start };
        Gtk.Widget? widget = viewLocator.CreateView<HorizontalRulerEnabledViewModel>(rulersViewModel.HorizontalRulerEnabledViewModel) as Gtk.Widget;
        Gtk.Widget? widget2 = viewLocator.CreateView<Velbebex.ViewModels.Rulers.Vertical.VerticalRulersViewModel>(rulersViewModel.VerticalRulersViewModel) as Gtk.Widget;
        Gtk.Widget? widget3 = viewLocator.CreateView<Velbebex.ViewModels.Rulers.Phase.PhaseRulersViewModel>(rulersViewModel.PhaseRulersViewModel) as Gtk.Widget;
        // If any of the three views cannot be created, nothing is packed and no content is set,
        // but the constructor still localizes the title afterwards.
        if (widget == null || widget2 == null || widget3 == null)
		{
            return;
		}
        disposables.Add(widget);
        disposables.Add(widget2);
        disposables.Add(widget3);
        box.PackStart(widget, false, false, 0);
        box.PackStart(widget2, false, false, 0);
        box.PackStart(widget3, false, false, 0);
        ThemedSlider themedSlider = new ThemedSlider(true, false, false, null, null)
		{
            Halign = Align.Fill,
            Valign = Align.Fill,
            Hexpand = false,
            Vexpand = true,
            MarginBottom = 10,
            MarginEnd = 1
        };
        disposables.Add(themedSlider);
        themedSlider.Add(box);
        SetContent(themedSlider);
	}

    private void BindLocalization()
    {
        disposables.Add(this.Localize(() => Title, "Toolbars.Rulers.Label"));
    }
}
