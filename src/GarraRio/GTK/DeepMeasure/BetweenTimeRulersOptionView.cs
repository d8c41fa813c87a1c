/*
 * Builds a vertical panel for the between-rulers option: a headline with an Off/On button pair,
 * then a ruler section whose graph picker is shown only while the view model reports the selected
 * graph as visible. Controls are created first, then the visibility binding, and only then is the
 * view model invalidated. Created widgets, the theme provider and localization subscriptions are
 * collected in one CompositeDisposable that Dispose releases.
 */
using GtkBox=Gtk.Box;
using System.Reactive.Disposables;
using Gtk;
using GarraRio.GTK.Controls;
using GarraRio.GTK.Controls.MultiState;
using GarraRio.GTK.Controls.Themed;
using GarraRio.GTK.Helpers.Theme;
using GarraRioViews;
using Velbebex.MVVM.GTK;
using Velbebex.MVVM.GTK.Binding;
using Velbebex.ViewModels.DeepMeasure;
using static Velbebex.MVVM.GTK.GLibLocalizationExtensions;
using static System.Linq.Expressions.Expression;

namespace GarraRio.GTK.DeepMeasure;

public class BetweenTimeRulersOptionView : VBox
{
	private readonly BetweenTimeRulersOptionViewModel _viewModel;
	readonly CompositeDisposable _disposable;
	ThemedCssProvider _themedCssProvider;
	private VBox _rulerVbox;

	public BetweenTimeRulersOptionView(BetweenTimeRulersOptionViewModel viewModel)
	{
		_viewModel=viewModel;
		_disposable=new CompositeDisposable();

		BuildControls();
		// Runs after BuildControls has attached the binding, so whatever the view model raises on
		// invalidation reaches the widgets.
		_viewModel.Invalidate();
	}

	private void BuildControls()
	{
		// Must run first: it creates the theme provider that CreateLabel uses for every headline.
		ConfigureStandardView();
		CreateSafeLevelView();
		CreateRulerView();

		// Comes last because it reads _rulerVbox, which CreateRulerView assigns.
		BuildBindings();
	}

	private void BuildBindings()
	{
		this.AttachPropertyUp(_viewModel,()=>_rulerVbox.Visible,()=>_viewModel.IsSelectedBetweenRulersGraphVisible);
	}

	void ConfigureStandardView()
	{
		Homogeneous=false;
		Valign=Align.Start;
		_themedCssProvider=new ThemedCssProvider();
		_disposable.Add(_themedCssProvider);
	}

	void CreateSafeLevelView()
	{
		var rulerHeadline=CreateLabel("DeepMeasure.BetweenRulers");
		rulerHeadline.MarginTop=15;
		Add(rulerHeadline);

		var radioBar=new ButtonPanel<BetweenTimeRulersOptionViewModel>(_viewModel)
		{
			Hexpand=true,
			Halign=Align.Start,
			Valign=Align.Start,
			MarginTop=5
		};

		_disposable.Add(radioBar);
		this.Add(radioBar);

		// Off and On share one panel; each runs its view-model command and takes its selected
		// state from IsOff or IsOn.
		var offButton=radioBar.CreateButton(_viewModel.Off,vm=>vm.IsOff,"CommonTerms.Off",-1,true,false,-1,-1,false,true);
		_disposable.Add(offButton);
		offButton.HeightRequest=22;
		offButton.WidthRequest=64;

		var onButton=radioBar.CreateButton(_viewModel.On,vm=>vm.IsOn,"CommonTerms.On",-1,false,true,-1,-1,false,true);
		_disposable.Add(onButton);
		onButton.HeightRequest=22;
		onButton.WidthRequest=64;
	}

	void CreateRulerView()
	{
		_rulerVbox=new VBox
		{
			MarginTop=15,
			Halign=Align.Fill,
			Name="_rulerContainer"
		};

		_disposable.Add(_rulerVbox);

		var headline=CreateLabel("SerialDecoding.RulerView");
		_disposable.Add(headline);

		_rulerVbox.Add(headline);

		// Binds the chosen entry to SelectedGraph and the offered entries to AvailableGraphs.
		var multiStateList=new MultiStateListRow<BetweenTimeRulersOptionViewModel>(_viewModel, vm=>vm.SelectedGraph,vm=>vm.AvailableGraphs)
		{
			Halign=Align.Start,
			Hexpand=false,
			Valign=Align.Center,
			MarginTop=5,
			RowHeight=22,
			WidthRequest=190
		};

		_disposable.Add(multiStateList);
		_rulerVbox.Add(multiStateList);
		Add(_rulerVbox);
	}

	Widget CreateLabel(string text)
	{
		var label=new Label { Xalign=0 };
		_disposable.Add(label);
		// Both the label and its localization subscription are kept, so disposing the view also
		// ends the text updates.
		_disposable.Add(label.Localize(text));
		_themedCssProvider.ThemeWidget(label);
		return label;
	}

	protected override void Dispose(bool disposing)
	{
		if (disposing)
		{
			_disposable.Dispose();
		}

		base.Dispose(disposing);
	}
}
