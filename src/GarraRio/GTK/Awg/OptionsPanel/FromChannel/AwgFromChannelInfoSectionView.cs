/*
 * Shows a two-row grid of captions and values: samples imported from a channel and the resulting
 * AWG sample count. A bold note below them appears only when the view model reports the data as
 * resampled. Every label, CSS provider and binding goes into one dispose bag, so disposing the
 * view releases them together. The constructor builds and binds everything first and calls
 * Invalidate on the view model last.
 */
using Gtk;
using Velbebex.MVVM.GTK;
using Velbebex.MVVM.GTK.Binding;
using Velbebex.ViewModels.Awg.OptionsPanel.FromChannel;
using GarraRio.GTK.Helpers.Theme;
using GarraRioViews;
using System;
using System.Linq.Expressions;
using System.Reactive.Disposables;

namespace GarraRio.GTK.Awg.OptionsPanel.FromChannel;

public class AwgFromChannelInfoSectionView : Grid
{
	private const string NumberOfImportedSamplesKey = "SigGen.AwgNumberOfImportedSamplesLabel";

	private const string NumberOfAwgSamplesKey = "SigGen.AwgNumberOfAwgSamplesLabel";

	private const string DataResampledKey = "SigGen.AwgDataResampledLabel";

	/// <summary>
	/// Inline CSS for the boldFont class, which is applied only to labels created with emphasis
	/// set.
	/// </summary>
	private static string stylesheet => "\r\n.boldFont {\r\n  font-weight: bold;\r\n}";

	private readonly CompositeDisposable _disposeBag = new CompositeDisposable();

	private readonly AwgFromChannelInfoSectionViewModel _viewModel;

	private ThemedCssProvider _themedCssProvider;

	private ThemeCssProvider _boldCssProvider;

	private Label _componentOneLabel;

	private Label _componentTwoLabel;

	private Label _numberOfSensorsValueLabel;

	private Label _numberOfSamplesValueLabel;

	private Label _downsamplingFactorLabel;

	public AwgFromChannelInfoSectionView(AwgFromChannelInfoSectionViewModel vm)
	{
		_viewModel = vm;
		InitializeViews();
		_viewModel.Invalidate();
	}

	private void InitializeViews()
	{
		base.Hexpand = true;
		base.Vexpand = false;
		base.Halign = Align.Fill;
		base.Valign = Align.Start;
		// Both CSS providers must exist before the first CreateLabel call, because CreateLabel
		// themes each new label with them.
		_themedCssProvider = new ThemedCssProvider();
		_disposeBag.Add(_themedCssProvider);
		_boldCssProvider = new ThemeCssProvider(stylesheet, new VariableSubstitutionEngine());
		_disposeBag.Add(_boldCssProvider);
		_componentOneLabel = CreateLabel("SigGen.AwgNumberOfImportedSamplesLabel");
		_componentOneLabel.MarginTop = 15;
		// Value labels go in column 1, opposite their captions in column 0, and share the
		// caption's top margin so each row lines up.
		_numberOfSamplesValueLabel = CreateValueLabel(() => _viewModel.NumberOfImportedSamples);
		_numberOfSamplesValueLabel.MarginTop = 15;
		_componentTwoLabel = CreateLabel("SigGen.AwgNumberOfAwgSamplesLabel");
		_componentTwoLabel.MarginTop = 5;
		_numberOfSensorsValueLabel = CreateValueLabel(() => _viewModel.NumberOfAwgSamples);
		_numberOfSensorsValueLabel.MarginTop = 5;
		_downsamplingFactorLabel = CreateLabel("SigGen.AwgDataResampledLabel", emphasis: true);
		_downsamplingFactorLabel.MarginTop = 5;
		// Visible follows DataResampled through a binding rather than being set once, and the
		// binding's disposable is kept in the bag.
		_disposeBag.Add(_downsamplingFactorLabel.AttachPropertyUp(_viewModel, () => _downsamplingFactorLabel.Visible, () => _viewModel.DataResampled));
		Attach(_componentOneLabel, 0, 0, 1, 1);
		Attach(_numberOfSamplesValueLabel, 1, 0, 1, 1);
		Attach(_componentTwoLabel, 0, 1, 1, 1);
		Attach(_numberOfSensorsValueLabel, 1, 1, 1, 1);
		Attach(_downsamplingFactorLabel, 0, 2, 1, 1);
		// ShowAll makes every child visible, including the resampled note; the constructor calls
		// Invalidate only after this has run.
		ShowAll();
	}

	/// <summary>
	/// Builds a start-aligned caption localized from a resource key, and the bag owns both the
	/// label and its localization binding. With emphasis true, the boldFont class is added on top
	/// of the shared theme.
	/// </summary>
	private Label CreateLabel(string key, bool emphasis = false)
	{
		Label label = new Label
		{
			Halign = Align.Start,
			Hexpand = true,
			Valign = Align.End
		};
		_disposeBag.Add(label);
		_disposeBag.Add(label.Localize(key));
		_themedCssProvider.ThemeWidget(label);
		if (emphasis)
		{
			_boldCssProvider.ThemeWidget(label, new string[1] { "boldFont" });
		}
		return label;
	}

	/// <summary>
	/// Builds an end-aligned label whose Text is bound to the property picked by the accessor
	/// expression, so values sit flush right against their column.
	/// </summary>
	private Label CreateValueLabel(Expression<Func<object>> accessor)
	{
		Label label = new Label
		{
			Halign = Align.End,
			Hexpand = true,
			Valign = Align.End
		};
		_disposeBag.Add(label);
		_disposeBag.Add(label.AttachPropertyUp(_viewModel, () => label.Text, accessor));
		_themedCssProvider.ThemeWidget(label);
		return label;
	}

	protected override void Dispose(bool disposing)
	{
		if (disposing)
		{
			_disposeBag?.Dispose();
		}
		base.Dispose(disposing);
	}
}
