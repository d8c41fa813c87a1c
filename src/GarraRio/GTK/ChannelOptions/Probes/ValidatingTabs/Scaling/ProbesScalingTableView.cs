using Gtk;
using Velbebex.Measurements;
using Velbebex.MVVM.Base;
using Velbebex.MVVM.GTK.Binding;
using Velbebex.ViewModels.ChannelOptions.Probes.ValidatingTabs.Scaling;
using GarraRio.GTK;
using GarraRio.GTK.Controls;
using GarraRio.GTK.Controls.Themed;
using GarraRio.GTK.Helpers;
using GarraRio.GTK.Helpers.Theme;
using GarraRioViews;
using System;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.Linq;
using System.Reactive.Disposables;
using Velbebex.MVVM.GTK;
using Velbebex.Services.Themes;

namespace GarraRio.GTK.ChannelOptions.Probes.ValidatingTabs.Scaling;

/// <summary>
/// A class to represent the table view to allow users to define a scaling table in OSD
/// </summary>
public class ProbesScalingTableView : Grid
{
    #region Fields & Properties
    
    private readonly CompositeDisposable _disposables = new();
    private readonly CompositeDisposable _tableDisposables = new();
    private readonly ProbesScalingTableViewModel _vm;
    private ThemeCssProvider _themeManager;
    private FixedBox _spaceHolderFixedBox;
    private Label _inputLabel;
    private Label _outputLabel;
    private Label _inputDisplayLabel;
    private Label _outputDisplayLabel;
    private PlusMinusGroup _inputPlusMinusGroup;
    private PlusMinusGroup _outputPlusMinusGroup;
    private Grid _headerGrid;
    private Grid _tableGrid;
    private EventBox _tableEventBox;
    private EventBox _borderEventBox;
    private const string Style = """

                                 
                                 @define-color table_fg {{TextBoxFontColor}};
                                 @define-color table_grid_lines {{CustomProbesScalingGridColor}};
                                 @define-color invalid_border_color {{CustomProbesScalingErrorColor}};

                                 .label {
                                   color: @table_fg;
                                   font-size: {{$mediumFont}};
                                 }

                                 .entry {
                                   border: 0px solid transparent;
                                   color: @table_fg;
                                   font-size: {{$mediumFont}};
                                 }

                                 .inputElement {
                                   font-size: {{$mediumFont}};
                                   color: @table_fg;
                                   background-color: transparent;
                                 }

                                 .inputCell {
                                   background-color: transparent;
                                   border-left: 1px solid @table_grid_lines;
                                   border-right: 1px solid @table_grid_lines;
                                   border-bottom: 1px solid @table_grid_lines;
                                 }

                                 .outputElement {
                                   font-size: {{$mediumFont}};
                                   color: @table_fg;
                                   background-color: transparent;
                                 }

                                 .outputCell {
                                   background-color: transparent;
                                   border-right: 1px solid @table_grid_lines;
                                   border-bottom: 1px solid @table_grid_lines;
                                 }

                                 .deleteElement {
                                   color: @table_fg;
                                   background-color: transparent;
                                   border-right: 1px solid @table_grid_lines;
                                   border-bottom: 1px solid @table_grid_lines;
                                 }

                                 .table {
                                   background-color: transparent;
                                   border-top: 1px solid @table_grid_lines;
                                 }

                                 .validTableBorder {
                                   background-color: transparent;
                                   border-top: 0px solid transparent;
                                   border-left: 0px solid transparent;
                                   border-right: 0px solid transparent;
                                   border-bottom: 0px solid transparent;
                                 }

                                 .invalidTableBorder {
                                   background-color: transparent;
                                   border-top: 1px solid @invalid_border_color;
                                   border-left: 1px solid @invalid_border_color;
                                   border-right: 1px solid @invalid_border_color;
                                   border-bottom: 1px solid @invalid_border_color;
                                 }

                                 """;
    #endregion
    #region Ctors

    /// <summary>
    /// Constructor
    /// </summary>
    /// <param name="viewModel">The probe scaling table vm.</param>
    public ProbesScalingTableView(ProbesScalingTableViewModel viewModel)
    {
        _vm = viewModel;

        InitializeUi();
        SetupViewBehaviours();
        
        // Invalidate runs after the bindings exist so the first validity and exponent values reach
        // the labels and borders already subscribed in SetupViewBehaviours.
        _vm.Invalidate();
    }
    #endregion

    #region Init Helpers
    private void InitializeUi()
    {
        MarginTop = 5;
        
        var topArea = InitializeTopArea();
        var tableArea = InitializeTableArea();
        
        Attach(topArea, 0, 0, 1, 1);
        Attach(tableArea, 0, 1, 1, 1);
    }

    private Widget InitializeTopArea()
    {
        _spaceHolderFixedBox = CreateSpaceHolderFixedBox();
        _inputLabel = new Label { MarginLeft = 2 };
        _outputLabel = new Label { MarginLeft = 2 };
        _inputDisplayLabel = new Label();
        _outputDisplayLabel = new Label();
        
        _inputPlusMinusGroup = new PlusMinusGroup(_inputDisplayLabel, _vm.DecreaseInputExponent, _vm.IncreaseInputExponent, 16, 6, false, true)
            { Hexpand = false, Halign = Align.End, Vexpand = true, Valign = Align.Fill, WidthRequest = 66, MarginRight = 8 };
        _disposables.Add(_inputPlusMinusGroup);
        _outputPlusMinusGroup = new PlusMinusGroup(_outputDisplayLabel, _vm.DecreaseOutputExponent, _vm.IncreaseOutputExponent, 16, 6, false, true)
            { Hexpand = false, Halign = Align.End, Vexpand = true, Valign = Align.Fill, WidthRequest = 66 };
        _disposables.Add(_outputPlusMinusGroup);

        var inputLabel = CreateHeaderViewGroup(_inputLabel, _inputPlusMinusGroup);
        var outputLabel = CreateHeaderViewGroup(_outputLabel, _outputPlusMinusGroup);
        
        _headerGrid = new Grid { MarginBottom = 5, Hexpand = false, Halign = Align.Center };
        _headerGrid.Attach(inputLabel, 0, 0, 1, 1);
        _headerGrid.Attach(outputLabel, 1, 0, 1, 1);

        return _headerGrid;
    }

    private Widget InitializeTableArea()
    {
        _tableGrid = new Grid();
        _tableEventBox = new EventBox { Margin = 1 };
        _tableEventBox.Add(_tableGrid);
        
        _borderEventBox = new EventBox { Hexpand = false, Halign = Align.Center, Vexpand = false, Valign = Align.Start };
        _borderEventBox.Add(_tableEventBox);

        var themedSlider = new ThemedSlider(true, false, false, null, null) { Vexpand = false, Valign = Align.Start, HeightRequest = 230, MarginLeft = 8 };
        
        _disposables.Add(themedSlider);
        themedSlider.Add(_borderEventBox);
        return themedSlider;
    }

    #region Top Area Helpers
    
    private FixedBox CreateSpaceHolderFixedBox()
    {
        var spaceHolder = new FixedBox(true, true) { WidthRequest = 35, Visible = false };
        _disposables.Add(spaceHolder);
        return spaceHolder;
    }
    
    private Widget CreateHeaderViewGroup(Label label, UpDownGroup group)
    {
        var hbox = new HBox();
        hbox.PackStart(label, false, false, 0);
        hbox.PackEnd(group, false, false, 0);

        var fixedBox = new FixedBox(true, true){ HeightRequest = 22, WidthRequest = 117, Hexpand = false };
        _disposables.Add(fixedBox);
        fixedBox.Add(hbox);

        return fixedBox;
    }
    #endregion
    #endregion

    #region View Behaviours
    private void SetupViewBehaviours()
    {
        InitializeTheming();
        InitializeBehaviour();
        
        // The rows are built from a snapshot array, so the loop is not affected if the collection
        // changes while widgets are created.
        InitializeTableRows(_vm.TableItems.ToArray());
    }

    private void InitializeTheming()
    {
        var engine = new VariableSubstitutionEngine();
        engine.Define("disabled", new List<VariableMapping>
        {
            new VariableMapping(new GtkVersion(3, 18), "insensitive"),
            new VariableMapping(null, "disabled"),
        });
            
        _themeManager = new ThemeCssProvider(Style, engine);
        _disposables.Add(_themeManager);
            
        _themeManager.ThemeWidget(_inputLabel, "label");
        _themeManager.ThemeWidget(_outputLabel, "label");
        _themeManager.ThemeWidget(_tableEventBox, "table");
        _themeManager.ThemeWidget(_borderEventBox, "validTableBorder");
        _themeManager.ThemeWidget(_headerGrid, "validTableBorder");
    }
    
    private void InitializeBehaviour()
    {
        _disposables.Add(_inputLabel.Localize("Probes.Inputs", false));
        _disposables.Add(_outputLabel.Localize("Probes.Outputs", false));
        
        _disposables.Add(_inputDisplayLabel.AttachPropertyUp(_vm, () => _inputDisplayLabel.Text, () => _vm.InputExponent));
        _disposables.Add(_outputDisplayLabel.AttachPropertyUp(_vm, () => _outputDisplayLabel.Text, () => _vm.OutputExponent));

        _disposables.Add(_outputPlusMinusGroup.AttachPropertyUp(_vm, () => _outputPlusMinusGroup.Sensitive, () => _vm.OutputExponentEnabled));
        _vm.TableItems.CollectionChanged += HandleCollectionChanged;
        _disposables.Add(Disposable.Create(Cleanup));

        _disposables.Add(_vm.AttachMethodUp(() => _vm.IsTableValid, isTableValid => SetBorderState(isTableValid)));
    }
    
    private void InitializeTableRows(ProbeScalingTableRowViewModel[] tableItems)
    {
        foreach (var tableRow in tableItems)
        {
            // Grid row 0 is left empty, so the first item goes to row 1; the row follows the
            // item's position in TableItems, e.g. the third item lands in row 3.
            var index = _vm.TableItems.IndexOf(tableRow) + 1;
            var inputValue = CreateInputValue(tableRow);
            var outputValue = CreateOutputValue(tableRow);
            var deleteValue = CreateDeleteValue(tableRow);
            
            _tableGrid.Attach(inputValue, 0, index, 1, 1);
            _tableGrid.Attach(outputValue, 1, index, 1, 1);
            _tableGrid.Attach(deleteValue, 2, index, 1, 1);
        }
        
        // The header needs the 35 px spacer only when more than one row exists, so it lines up
        // with the delete column below.
        UpdateDeleteButtons(tableItems.Length);
        ShowAll();
        // After every rebuild the cursor moves to an empty cell, so the user can keep typing after
        // a row is added or removed.
        FocusOnNextAvailableEntry();
    }

    private void UpdateDeleteButtons(int count)
    {
        if (count > 1)
        {
            // The spacer stays attached while the count stays above one across rebuilds; it is
            // removed again once the count drops to one or zero.
            if (_spaceHolderFixedBox.Parent == null)
                _headerGrid.Attach(_spaceHolderFixedBox, 2, 0, 1, 1);
        }
        else
        {
            _headerGrid.Remove(_spaceHolderFixedBox);
        }
    }
    #endregion

    #region Create Values
    /// <summary>
    /// Create the input entry
    /// </summary>
    /// <param name="vm">The current row's view model</param>
    /// <returns>A widget which represents the input table row item</returns>
    private Widget CreateInputValue(ProbeScalingTableRowViewModel vm)
    {
        var pencilImage = CreatePencilImage();
        var pencilContainer = CreatePencilContainer(pencilImage);
        var entry = CreateTextEntry(pencilImage);
        
        // The text is set before the binding and the buffer handlers are attached, so filling the
        // cell does not write back into the row view model.
        entry.Text = vm.InputValue;
        _tableDisposables.Add(entry);
        _tableDisposables.Add(entry.AttachPropertyUp(vm, () => entry.Text, () => vm.InputValue));
            
        // We attach the entry
        var inputValueWrapper = CreateEntryWrapper(entry, "inputElement");
        _tableDisposables.Add(inputValueWrapper);
            
        // Bind to the buffer so the ViewModel is updated after user input
        var buffer = entry.Buffer;
            
        // The buffer handlers are added to _disposables, not _tableDisposables, so each rebuild of
        // the table leaves these unsubscribe actions queued until the whole view is disposed.
        buffer.DeletedText += OnDeletedInput;
        _disposables.Add(Disposable.Create(() => buffer.DeletedText -= OnDeletedInput));
            
        buffer.InsertedText += OnInsertedInput;
        _disposables.Add(Disposable.Create(() => buffer.InsertedText -= OnInsertedInput));
            
        // Now attach the pencil image and input entry to the cell in the grid
        var cellGrid = CreateCellGrid();
        cellGrid.Attach(pencilContainer, 0, 0, 1, 1);
        // The pencil and the wrapper share column 0; the wrapper spans two columns and lies over
        // the pencil, which shows at the left edge while the cell has focus.
        cellGrid.Attach(inputValueWrapper, 0, 0, 2, 1);

        // Each cell grid gets its own border class from the row's validity, apart from the border
        // of the whole table.
        _tableDisposables.Add(vm.AttachMethodUp(() => vm.IsInputValid, value => SetBorderState(value, cellGrid)));

        return AddCellContainer(cellGrid, "inputCell");

        // These local functions capture this row's vm and buffer, so every cell updates only its
        // own row.
        void OnDeletedInput(object sender, DeletedTextArgs e) => HandleInputBufferChanged(vm, buffer);
        void OnInsertedInput(object sender, InsertedTextArgs e) => HandleInputBufferChanged(vm, buffer);
    }

    /// <summary>
    /// Create the output entry
    /// </summary>
    /// <param name="vm">The current row's view model</param>
    /// <returns>A widget which represents the output table row item</returns>
    private Widget CreateOutputValue(ProbeScalingTableRowViewModel vm)
    {
        var pencilImage = CreatePencilImage();
        var pencilContainer = CreatePencilContainer(pencilImage);
        var entry = CreateTextEntry(pencilImage);
            
        entry.Text = vm.OutputValue;
        _tableDisposables.Add(entry);
        _tableDisposables.Add(entry.AttachPropertyUp(vm, () => entry.Text, () => vm.OutputValue));
            
        // We attach the entry
        var outputValueWrapper = CreateEntryWrapper(entry, "outputElement");
        _tableDisposables.Add(outputValueWrapper);
            
        // Bind to the buffer so the ViewModel is updated after user input
        var buffer = entry.Buffer;
            
        buffer.DeletedText += OnDeletedInput;
        buffer.InsertedText += OnInsertedInput;
        _disposables.Add(Disposable.Create(() =>
        {
            buffer.DeletedText -= OnDeletedInput;
            buffer.InsertedText -= OnInsertedInput;
        }));

        // Now attach the pencil image and Output entry to the cell in the grid
        var cellGrid = CreateCellGrid();
        cellGrid.Attach(pencilContainer, 0, 0, 1, 1);
        cellGrid.Attach(outputValueWrapper, 0, 0, 2, 1);
            
        _tableDisposables.Add(vm.AttachMethodUp(() => vm.IsOutputValid, value => SetBorderState(value, cellGrid)));

        return AddCellContainer(cellGrid, "outputCell");

        void OnDeletedInput(object sender, DeletedTextArgs e) => HandleOutputBufferChanged(vm, buffer);
        void OnInsertedInput(object sender, InsertedTextArgs e) => HandleOutputBufferChanged(vm, buffer);
    }
    
    /// <summary>
    /// Create a themed event box for the container
    /// </summary>
    /// <param name="cellGrid">The grid cell you want the widget to hold.</param>
    /// <param name="style">The css style you wish to apply.</param>
    /// <returns></returns>
    private EventBox AddCellContainer(Grid cellGrid, string style)
    {
        var container = new EventBox { };
        container.Add(cellGrid);
        _themeManager.ThemeWidget(container, style);

        return container;
    }
    
    /// <summary>
    /// Create a cell grid which will contain 2 widgets at most.
    /// They should be at position 0 & 0 and 0 and 1.
    /// From here you can position your widgets as needed,
    /// restricted by the size of the parent.
    /// </summary>
    /// <returns>Grid: The cell grid</returns>
    private Grid CreateCellGrid()
    {
        var cellGrid = new Grid { Margin = 2 };
        
        _themeManager.ThemeWidget(cellGrid, "validTableBorder");

        return cellGrid;
    }

    /// <summary>
    /// Create an fixed box, with constrained
    /// width and height.
    /// </summary>
    /// <param name="entry">The widget you wish it to contain.</param>
    /// <param name="style">The css style you wish to apply to the box.</param>
    /// <returns></returns>
    private FixedBox CreateEntryWrapper(NoClickThroughEntry entry, string style)
    {
        var fixedBox = new FixedBox(true, true){ HeightRequest = 22, WidthRequest = 112 };
        fixedBox.Add(entry);
        _themeManager.ThemeWidget(fixedBox, style);

        return fixedBox;
    }

    /// <summary>
    /// Create a TextEntry widget
    /// </summary>
    /// <param name="pencilImage">The pencil image which will be used in conjunction with the entry</param> 
    /// <returns>A fully customised TextEntry</returns>
    private NoClickThroughEntry CreateTextEntry(ThemedImage pencilImage)
    {
        var entry = new NoClickThroughEntry { HeightRequest = 22, WidthRequest = 117, Xalign = 0.5f };
        _themeManager.ThemeWidget(entry, "entry");
        entry.FocusInEvent += OnEntryFocusIn;
        entry.FocusOutEvent += OnEntryFocusOut;
        entry.KeyPressEvent += OnEntryKeyPress;
        _tableDisposables.Add(Disposable.Create(() => entry.FocusInEvent -= OnEntryFocusIn));
        _tableDisposables.Add(Disposable.Create(() => entry.FocusOutEvent -= OnEntryFocusOut));
        _tableDisposables.Add(Disposable.Create(() => entry.KeyPressEvent -= OnEntryKeyPress));

        return entry;
        
        void OnEntryFocusIn(object sender, FocusInEventArgs e) => pencilImage.Visible = true;
        void OnEntryFocusOut(object sender, FocusOutEventArgs e)
        {
            pencilImage.Visible = false;
            // Leaving a cell asks the view model to rebuild the rows, which can raise
            // CollectionChanged and recreate every widget in the table.
            _vm.RebuildTableRows.Execute(null);
        }
    }
    
    /// <summary>
    /// ConnectBefore lets this handler see Return before the entry's own default handling runs.
    /// </summary>
    [GLib.ConnectBefore]
    private void OnEntryKeyPress(object sender, KeyPressEventArgs e)
    {
        if (e.Event.Key == Gdk.Key.Return)
        {
            FocusOnNextAvailableEntry(sender as Gtk.Entry);
        }
    }

    /// <summary>
    /// Focus the next available entry
    /// </summary>
    /// <param name="sender">the sender of the widget</param>
    private void FocusOnNextAvailableEntry(Gtk.Entry sender = null)
    {
        var entryTextBoxes = WidgetTreeCollector.GetDescendants<Gtk.Entry>(_tableGrid);

        // The last empty entry other than the sender is preferred, and widget order decides which
        // one counts as last. With no empty entry, the first entry other than the sender gets
        // focus, so Return never leaves focus on the same cell when another exists.
        var entry = entryTextBoxes.LastOrDefault(candidate => candidate != sender && string.IsNullOrEmpty(candidate.Text));

        if (entry is not null)
        {
            entry.GrabFocus();
        }
        else
        {
            // With a single entry that is the sender, nothing gets focus.
            entryTextBoxes.FirstOrDefault(candidate => candidate != sender)?.GrabFocus();
        }
    }

    /// <summary>
    /// Create a fixed box with the pencil img inside.
    /// </summary>
    /// <param name="pencilImage">The pencil image you wish to make.</param>
    /// <returns></returns>
    private FixedBox CreatePencilContainer(ThemedImage pencilImage)
    {
        var pencilContainer = new FixedBox(true, true){ HeightRequest = 22,  WidthRequest = 20, Valign = Align.Center, Halign = Align.Start };    
        _tableDisposables.Add(pencilContainer);
        pencilContainer.Add(pencilImage);

        return pencilContainer;
    }

    /// <summary>
    /// Create the Pencil image
    /// </summary>
    /// <returns></returns>
    private ThemedImage CreatePencilImage()
    {
        // NoShowAll keeps ShowAll in InitializeTableRows from making the pencil visible; only the
        // focus handlers show or hide it.
        var pencilImage = new ThemedImage("Probes.ScalingTablePencil", false, 15, 15)
            { Valign = Align.Center, Hexpand = false, Vexpand = false, Visible = false, NoShowAll = true };
        _tableDisposables.Add(pencilImage);
        
        return pencilImage;
    }
    
    /// <summary>
    /// Create the Delete image
    /// </summary>
    /// <param name="vm">The current row's view model</param>
    /// <returns>A widget which represents the row delete item</returns>
    private Widget CreateDeleteValue(ProbeScalingTableRowViewModel vm)
    {
        var deleteButton = new ThemedImageButton("IconsImages.ManageOptions_Delete_alpha_216x136", false, 35, 22, Align.Center, Align.Center)
        {
            Valign = Align.Center,
            Hexpand = false,
            Vexpand = false,
            Rounded = true,
            NoShowAll = true,
            Visible = vm.IsNotLastRow,
        };
        _tableDisposables.Add(deleteButton);
        
        // By default the vm will always disable then enable after processing the command
        // this will show and hide the button on the table so user's can retain their typed values during update cycle
        _tableDisposables.Add(vm.AttachMethodUp(() => vm.IsNotLastRow, ShowDeleteButton));
        _tableDisposables.Add(deleteButton.AttachObserver(vm.DeleteRow));
        
        void ShowDeleteButton(bool showDeleteButton) => SetDeleteButtonVisibility(showDeleteButton, deleteButton);
        
        var deleteEventBox = new EventBox();
        _tableDisposables.Add(deleteEventBox);
        
        deleteEventBox.Add(deleteButton);
            
        _themeManager.ThemeWidget(deleteEventBox, "deleteElement");

        return deleteEventBox;
    }

    /// <summary>
    /// Shows or hides the delete button
    /// </summary>
    /// <param name="showDeleteButton">True if delete button should be visible</param>
    /// <param name="deleteButton">ThemedImageButton to set visibility for</param>
    private void SetDeleteButtonVisibility(bool showDeleteButton, ThemedImageButton deleteButton) => deleteButton.Visible = showDeleteButton;
    #endregion
    #region Set Border State
    /// <summary>
    /// Sets the border state for the given grid/
    /// </summary>
    /// <param name="isValid">True if valid, false if invalid</param>
    /// <param name="cellGrid">The grid to set the border state of</param>
    private void SetBorderState(bool isValid, Grid cellGrid)
    {
        // If value is valid we remove the class if it's of invalid state and add valid state
        if (isValid)
        {
            // A style class is either valid or invalid, never both, because the opposite class is
            // always removed before the new one is added.
            if (cellGrid.StyleContext.HasClass("invalidTableBorder") == true)
            {
                cellGrid.StyleContext.RemoveClass("invalidTableBorder");
            }
            
            cellGrid.StyleContext.AddClass("validTableBorder");
        }
        else // If value invalid we remove the class if it's of valid state and add invalid state
        {
            if (cellGrid.StyleContext.HasClass("validTableBorder") == true)
            {
                cellGrid.StyleContext.RemoveClass("validTableBorder");
            }

            cellGrid.StyleContext.AddClass("invalidTableBorder");
        }
    }
    
    /// <summary>
    /// Sets the border state
    /// </summary>
    /// <param name="isValid">True if valid, false if invalid</param>
    private void SetBorderState(bool isValid)
    {
        // If value is valid we remove the class if it's of invalid state and add valid state
        if (isValid)
        {
            // This is the same class swap as for a cell, but it applies to the border around the
            // whole table and follows IsTableValid.
            if (_borderEventBox.StyleContext.HasClass("invalidTableBorder") == true)
            {
                _borderEventBox.StyleContext.RemoveClass("invalidTableBorder");
            }
            
            _borderEventBox.StyleContext.AddClass("validTableBorder");
        }
        else // If value invalid we remove the class if it's of valid state and add invalid state
        {
            if (_borderEventBox.StyleContext.HasClass("validTableBorder") == true)
            {
                _borderEventBox.StyleContext.RemoveClass("validTableBorder");
            }

            _borderEventBox.StyleContext.AddClass("invalidTableBorder");
        }
    }

    #endregion
    
    #region Event subscription methods
    private void HandleCollectionChanged(object sender, NotifyCollectionChangedEventArgs e)
    {
        // A rebuild drops every cell and its bindings before creating new ones, so old row view
        // models no longer drive the widgets removed here.
        _tableGrid.RemoveChildren();
        // Clear disposes the items it holds in Rx's CompositeDisposable, which detaches the old
        // entries' focus and key handlers.
        _tableDisposables.Clear();
        InitializeTableRows(_vm.TableItems.ToArray());
    }

    private void HandleInputBufferChanged(ProbeScalingTableRowViewModel scalingTableVm, EntryBuffer entryBuffer)
    {
        // The compare stops a write when the text already matches, e.g. when the binding has just
        // set the entry from the view model.
        if (scalingTableVm.InputValue != entryBuffer.Text)
        {
            scalingTableVm.InputValue = entryBuffer.Text;
        }
    }

    private void HandleOutputBufferChanged(ProbeScalingTableRowViewModel scalingTableVm, EntryBuffer entryBuffer)
    {
        if (scalingTableVm.OutputValue != entryBuffer.Text)
        {
            scalingTableVm.OutputValue = entryBuffer.Text;
        }
    }
    #endregion
    
    protected override void Dispose(bool disposing)
    {
        if(disposing)
        {
            // Table items go first, then the long-lived ones, whose Cleanup also unhooks
            // HandleCollectionChanged so no rebuild can run on a disposed view.
            _tableDisposables.Dispose();
            _disposables.Dispose();
        }
        
        base.Dispose(disposing);
    }

    private void Cleanup()
    {
        // Without this, the view model's collection would keep this view alive and keep rebuilding
        // it after disposal.
        _vm.TableItems.CollectionChanged -= HandleCollectionChanged;
    }

}
