/*
 * Lays out the source picker as a two-row grid: a localized heading label above a wrapping
 * multi-state control built from the view model's AvailableChannels. All construction happens in
 * InitializeComponents, which the constructor calls once. The widgets, the localization
 * subscription and the theming provider are collected in a CompositeDisposable that Dispose
 * releases.
 */
using System.Reactive.Disposables;
using Gtk;
using GarraRio.GTK.Controls;
using GarraRio.GTK.Helpers.Theme;
using Velbebex.MVVM.GTK;
using Velbebex.ViewModels.Masks.OptionsPanel.Channel;

namespace GarraRio.GTK.Masks.OptionsPanel.Channel;

public class MaskCreatorSourceView : Grid
{
    private const string SOURCE_LABEL_LOCALIZATION_KEY = "Masks.SourceLabel";

    #region [ Public ctor ]

    public MaskCreatorSourceView(MaskCreatorSourceViewModel vm)
    {
        m_maskCreatorSourceViewModel = vm;

        InitializeComponents();
    }

    #endregion

    #region [ Public methods ]

    public void InitializeComponents()
    {
        // Init widget properties
        Hexpand = true;
        Vexpand = false;
        Halign = Align.Fill;
        Valign = Align.Start;
        MarginBottom = 15;

        // The label is pinned to the bottom of row 0 with a 5-pixel gap, so it reads as a heading
        // for the chooser directly beneath it.
        var sourceNameLabel = new Label()
        {
            Halign = Align.Start,
            Hexpand = true,
            Valign = Align.End,
            HeightRequest = 15,
            MarginBottom = 5,
        };

        // The label, its localization subscription, the chooser and the CSS provider all go into
        // one composite, so disposing the view tears them down together.
        m_compositeDisposable.Add(sourceNameLabel);
        m_compositeDisposable.Add(sourceNameLabel
            .Localize(SOURCE_LABEL_LOCALIZATION_KEY));

        // The chooser is built straight from AvailableChannels; this class makes no further
        // binding to the view model.
        var sourceSelectionControl = new SynchronizedChoiceWrappingMultiStateControl(
            47,
            22,
            4,
            m_maskCreatorSourceViewModel.AvailableChannels)
        {
            HeightRequest = 22,
            Vexpand = false,
            Hexpand = true,
            Halign = Align.Fill
        };

        m_compositeDisposable.Add(sourceSelectionControl);

        // Attach widgets to appropriate places
        Attach(sourceNameLabel, 0, 0, 1, 1);
        Attach(sourceSelectionControl, 0, 1, 1, 1);

        var themedObjectCssProvider = new ThemedCssProvider();

        m_compositeDisposable.Add(themedObjectCssProvider);
        // Only the label is themed here; the chooser keeps its own styling.
        themedObjectCssProvider.ThemeWidget(sourceNameLabel);

        // Show all
        ShowAll();
    }

    #endregion

    #region [ Dispose ]

    protected override void Dispose(bool disposing)
    {
        if (disposing)
        {
            // Both composites are disposed before the base call, so child widgets and
            // subscriptions are released while the grid still exists.
            m_viewDisposable?.Dispose();
            m_compositeDisposable?.Dispose();
        }

        base.Dispose(disposing);
    }
    #endregion

    #region [ Private fields ]

    // Readonly view-model
    private readonly MaskCreatorSourceViewModel m_maskCreatorSourceViewModel;

    // Single instance construction is completed here
    private readonly CompositeDisposable m_compositeDisposable = new CompositeDisposable();
    private readonly CompositeDisposable m_viewDisposable = new CompositeDisposable();

    #endregion
}
