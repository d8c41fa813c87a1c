/*
 * Builds the X axis editing row: a localized heading above a calculator entry inside a plus-minus
 * group, with a horizontal unit chooser beside it. The CalculatorEntry is wrapped in an EventBox
 * so that a left-button release on it opens the calculator popup. The EventBox is handed to
 * PlusMinusGroup along with the view model's XAxisDown and XAxisUp. Init must run before
 * InitBindings because the bindings hook events and properties on the widgets Init creates, and
 * Invalidate comes last. Bindings, most child widgets and the removal of the click handler are
 * gathered in one composite that Dispose releases.
 */
using System.Reactive.Concurrency;
using System.Reactive.Disposables;
using Gtk;
using GarraRio.GTK.Controls;
using GarraRio.GTK.Controls.MultiState;
using GarraRio.GTK.Helpers.Definitions;
using GarraRio.GTK.Helpers.Theme;
using Velbebex.Helpers.Extensions;
using Velbebex.MVVM.GTK;
using Velbebex.MVVM.GTK.Binding;
using Velbebex.Services.Engineering;
using Velbebex.ViewModels.Masks.OptionsPanel.Channel;

namespace GarraRio.GTK.Masks.OptionsPanel.Channel;

public class MaskCreatorXAxisView : Grid
{
    #region [ Public ctor ]

    public MaskCreatorXAxisView(MaskCreatorXAxisViewModel vm)
    {
        m_maskCreatorXAxisViewModel = vm;

        Init();
        InitBindings();

        // Invalidate follows InitBindings, so any notifications it raises reach bindings that are
        // already attached and give the widgets their first values and sensitivity.
        m_maskCreatorXAxisViewModel.Invalidate();
    }

    #endregion

    #region [ Inits ]

    private void Init()
    {
        // Init widget properties
        Halign = Align.Fill;
        Hexpand = true;
        ColumnHomogeneous = false;
        MarginBottom = 15;

        m_verticalOffsetLabel = new Label("VerticalOffsetLabel")
        {
            Halign = Align.Start,
            HeightRequest = 15
        };

        // The entry is tied to the view model through two selectors: XAxisValue for the value and
        // XAxisRange for its range.
        m_xAxisCalculatorPopupEntry = new CalculatorEntry<MaskCreatorXAxisViewModel>(
            m_maskCreatorXAxisViewModel,
            model => model.XAxisValue,
            model => model.XAxisRange);

        m_compositeDisposable.Add(m_xAxisCalculatorPopupEntry);

        // Button events are taken from this box rather than from the entry;
        // OnCalculatorEntryClicked is hooked to the box in InitBindings.
        m_xAxisCalculatorParentContainer = new EventBox();

        // It is the event box, not the bare entry, that is passed to PlusMinusGroup together with
        // the XAxisDown and XAxisUp members.
        m_xAxisCalculatorParentContainer.Add(m_xAxisCalculatorPopupEntry);
            // Add the entry

        m_xAxisPlusMinusGroup = new PlusMinusGroup(
            m_xAxisCalculatorParentContainer,
            m_maskCreatorXAxisViewModel.XAxisDown,
            m_maskCreatorXAxisViewModel.XAxisUp,
            UpDownGroupDimensions.ButtonWidth,
            UpDownGroupDimensions.PlusMinusButtonPanelImageSize)
        {
            Halign = Align.Start,
            Hexpand = false,
            HeightRequest = 22,
            WidthRequest = 110,
            MarginTop = 5
        };
        m_compositeDisposable.Add(m_xAxisPlusMinusGroup);

        // Units is the current choice and UnitChoices the list of options; the key pattern has a
        // {0} slot and is given to the row along with them.
        m_xAxisMultiStateListRow = new MultiStateListRow<MaskCreatorXAxisViewModel>(
            m_maskCreatorXAxisViewModel,
            model => model.Units,
            model => model.UnitChoices,
            "Masks.AxisUnits{0}Text",
            null,
            MultiStateListOrientation.Horizontal)
        {
            Halign = Align.Fill,
            Hexpand = true,
            Valign = Align.Start,
            Vexpand = false,
            RowHeight = 22,
            MarginTop = 5,
            MarginLeft = 12
        };
        m_compositeDisposable.Add(m_xAxisMultiStateListRow);

        // Attach widgets to appropriate places
        Attach(m_verticalOffsetLabel, 0, 0, 3, 1);
        // Row 1 is split into the plus-minus group across columns 0 and 1 and the unit row in
        // column 2, under the label that spans all three columns.
        Attach(m_xAxisPlusMinusGroup, 0, 1, 2, 1);
        Attach(m_xAxisMultiStateListRow, 2, 1, 1, 1);

        InitCss();
    }

    private void InitCss()
    {
        var themedObjectCssProvider = new ThemedCssProvider();

        m_compositeDisposable.Add(themedObjectCssProvider);
        themedObjectCssProvider.ThemeWidget(m_verticalOffsetLabel);
    }

    private void InitBindings()
    {
        // A dispose action registered right after removes this handler, so disposing the composite
        // unhooks it from the event box.
        m_xAxisCalculatorParentContainer.ButtonReleaseEvent += OnCalculatorEntryClicked;

        m_compositeDisposable.AddDisposeAction(OnCalculatorEntryDispose);

        m_compositeDisposable.Add(m_verticalOffsetLabel
            .Localize("Masks.OptionsPanel.XAxisLabel"));

        // All four bindings push IsAvailable into Sensitive, so the box, the entry, the plus-minus
        // group and the units row are enabled or greyed out together.
        m_compositeDisposable.Add(m_xAxisCalculatorParentContainer
            .AttachPropertyUp(
                m_maskCreatorXAxisViewModel,
                () => m_xAxisCalculatorParentContainer.Sensitive,
                () => m_maskCreatorXAxisViewModel.IsAvailable));

        m_compositeDisposable.Add(m_xAxisCalculatorPopupEntry
            .AttachPropertyUp(
                m_maskCreatorXAxisViewModel,
                () => m_xAxisCalculatorPopupEntry.Sensitive,
                () => m_maskCreatorXAxisViewModel.IsAvailable));

        m_compositeDisposable.Add(m_xAxisPlusMinusGroup
            .AttachPropertyUp(
                m_maskCreatorXAxisViewModel,
                () => m_xAxisPlusMinusGroup.Sensitive,
                () => m_maskCreatorXAxisViewModel.IsAvailable));

        m_compositeDisposable.Add(m_xAxisMultiStateListRow
            .AttachPropertyUp(
                m_maskCreatorXAxisViewModel,
                () => m_xAxisMultiStateListRow.Sensitive,
                () => m_maskCreatorXAxisViewModel.IsAvailable));
    }

    #endregion

    #region [ Event callbacks ]

    private void OnCalculatorEntryClicked(
        object? sender,
        ButtonReleaseEventArgs args)
    {
        // GDK numbers the primary button 1; a release of any other button, such as 3 for a
        // right-click, leaves the popup closed.
        if (args.Event.Button == 1) // Left-click
        {
            m_xAxisCalculatorPopupEntry.ShowPopup();
        }
    }

    #endregion

    #region [ Dispose ]

    protected override void Dispose(bool disposing)
    {
        if (disposing)
        {
            // Disposing the composite runs the handler-removal action and releases the bindings
            // and the child widgets it holds.
            m_compositeDisposable.Dispose();
        }

        base.Dispose(disposing);
    }

    private void OnCalculatorEntryDispose()
    {
        m_xAxisCalculatorParentContainer.ButtonReleaseEvent -= OnCalculatorEntryClicked;
    }

    #endregion

    #region [ Private fields ]

    // Readonly params
    private readonly MaskCreatorXAxisViewModel m_maskCreatorXAxisViewModel;

    // Single instance construction is completed here
    private readonly CompositeDisposable m_compositeDisposable = new CompositeDisposable();

    // The X axis label
    private Label m_verticalOffsetLabel;

    // X Axis entry with popup, containing the event box in which it gets added
    private CalculatorEntry<MaskCreatorXAxisViewModel> m_xAxisCalculatorPopupEntry;
    private EventBox m_xAxisCalculatorParentContainer;

    private PlusMinusGroup m_xAxisPlusMinusGroup;
    private MultiStateListRow<MaskCreatorXAxisViewModel> m_xAxisMultiStateListRow;

    #endregion
}
