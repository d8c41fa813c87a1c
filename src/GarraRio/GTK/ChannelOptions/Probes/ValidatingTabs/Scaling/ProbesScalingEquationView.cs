/*
 * Shows a linear scaling equation of the form y = m·x + b, with editable gradient and offset
 * entries, a localized description, and a table of example input/output rows taken from the view
 * model. Entry buffer events write typed text into the view model's Gradient and Offset
 * properties, while bindings tie entry text, the output unit and each row's values to view model
 * properties. The view model's validity flags swap "valid" and "invalid" style classes on the
 * entries. Every binding, handler unhook and owned widget goes into one CompositeDisposable, which
 * Dispose releases.
 */
using System;
using System.Collections.Generic;
using System.Reactive.Disposables;
using Gtk;
using JetBrains.Annotations;
using Pango;
using Velbebex.MVVM.Base;
using Velbebex.MVVM.GTK;
using Velbebex.MVVM.GTK.Binding;
using Velbebex.ViewModels.ChannelOptions.Probes.ValidatingTabs.Scaling;
using GarraRio.GTK.Controls;
using GarraRio.GTK.Helpers.Theme;
using GarraRioViews;

namespace GarraRio.GTK.ChannelOptions.Probes.ValidatingTabs.Scaling;

public class ProbesScalingEquationView : VBox
{
    /// <summary>
    /// Row height of each example table cell; the header labels in Example use the literal 22, so
    /// changing this alone misaligns the header and the rows.
    /// </summary>
    private const int HEIGHT = 22;
    /// <summary>
    /// Cell width of each example table column; the header labels use the literal 100, so the two
    /// must change together.
    /// </summary>
    private const int WIDTH = 100;

    private readonly ProbesScalingEquationViewModel _viewModel;

    /// <summary>
    /// Double-brace tokens are placeholders handed to ThemeCssProvider. The valid and invalid
    /// classes only change border colour on top of entryBorder's solid 1px border. Only
    /// inputElement draws a left border, so two neighbouring cells share one vertical line, and the
    /// table class adds the top line.
    /// </summary>
    private static string CssTemplate =>
        @"

@define-color table_fg {{TextBoxFontColor}};
@define-color table_grid_lines {{CustomProbesScalingGridColor}};

.label {
  color: @table_fg;
  font-size: {{$mediumFont}};
}

.entryBorder {
  border-style: solid;
  border-width: 1px;
  color: @table_fg;
  font-size: {{$mediumFont}};
  padding: 1
}

.invalid {
  border-color: {{TextBoxErrorBorderColor}};
}

.valid {
  border-color: {{TextBoxEnabledBorderColor}};
}

.inputElement {
  font-size: {{$mediumFont}};
  color: @table_fg;
  background-color: transparent;
  border-left: 1px solid @table_grid_lines;
  border-right: 1px solid @table_grid_lines;
  border-bottom: 1px solid @table_grid_lines;
}

.outputElement {
  font-size: {{$mediumFont}};
  color: @table_fg;
  background-color: transparent;
  border-right: 1px solid @table_grid_lines;
  border-bottom: 1px solid @table_grid_lines;
}

.table {
  background-color: transparent;
  border-top: 1px solid @table_grid_lines;
}
";

    /// <summary>
    /// Collects every subscription, event unhook and owned widget so that one Dispose call releases
    /// them all.
    /// </summary>
    private readonly CompositeDisposable _cd = new();

    private readonly ThemeCssProvider _th;

    public ProbesScalingEquationView(ProbesScalingEquationViewModel viewModel)
    {
        _viewModel = viewModel;
        // Defines "disabled" as "insensitive" for the mapping keyed by GTK 3.18 and as "disabled"
        // for the mapping with no version.
        var vse = new VariableSubstitutionEngine();
        // @formatter:off — don't reformat!
        vse.Define("disabled", new List<VariableMapping>
        {
            new VariableMapping(new GtkVersion(3, 18), "insensitive"),
            new VariableMapping(null,                  "disabled")
        });
        // @formatter:on
        _th = new ThemeCssProvider(CssTemplate, vse);
        // The theme provider is owned by the view and is released together with the bindings.
        _cd.Add(_th);

        Setup();

        // Runs after Setup, so everything Invalidate triggers finds all bindings already attached.
        _viewModel.Invalidate();
    }

    /// <summary>
    /// Stacks three pieces in one grid column: the description at top 0, the equation at 1 and the
    /// example table at 2.
    /// </summary>
    private void Setup()
    {
        var grid = new Grid();

        // --- text
        var tbd = new FixedBox(true, false)
            { Vexpand = true, Hexpand = true, Valign = Align.Start, Halign = Align.Center, WidthRequest = 160, MarginTop = 2};
        _cd.Add(tbd);

        var desc = new Label
        {
            Halign = Align.Center,
            Hexpand = false,
            Wrap = true,
            LineWrap = true,
            Justify = Justification.Center
        };

        _th.ThemeWidget(desc, new[] { "label" });
        // Localize returns a disposable, which is kept so the localization link ends with the
        // view.
        _cd.Add(desc.Localize("Probes.ScalingEquationDescription"));
        tbd.Add(desc);

        // --- equation
        var eq = EquationGrid();
        eq.MarginTop = 4;

        // --- example
        var exam = Example();
        exam.MarginTop = 11;

        grid.Attach(tbd, left: 0, top: 0, width: 1, height: 1);
        grid.Attach(eq, left: 0, top: 1, width: 1, height: 1);
        grid.Attach(exam, left: 0, top: 2, width: 1, height: 1);

        PackStart(grid, expand: true, fill: true, padding: 0);
    }

    /// <summary>
    /// Row 0 reads "y=", gradient entry, "x +", offset entry, unit. Row 1 places the captions in
    /// columns 1 and 3, so each caption sits directly under its entry.
    /// </summary>
    private Widget EquationGrid()
    {
        var eqGrid = new Grid();
        // --- y=
        var y = new Label { Halign = Align.Start, Hexpand = false, Text = "y=", MarginRight = 3 };
        _th.ThemeWidget(y, new[] { "label" });

        // --- gradient/m
        var m = GradientEntry();

        // --- gradient label
        var mlbl = new Label
            { Halign = Align.Start, Hexpand = false, WidthRequest = 80, Justify = Justification.Center, MarginTop = 3 };
        _cd.Add(mlbl.Localize("Probes.Gradient"));
        _th.ThemeWidget(mlbl, new[] { "label" });

        // --- x
        var x = new Label { Halign = Align.Start, Hexpand = false, Text = "x +", MarginRight = 3 };
        _th.ThemeWidget(x, new[] { "label" });

        // --- offset
        var b = OffsetEntry();

        // --- offset label
        var blbl = new Label
            { Halign = Align.Start, Hexpand = false, WidthRequest = 80, Justify = Justification.Center, MarginTop = 3 };
        _cd.Add(blbl.Localize("Probes.Offset"));
        _th.ThemeWidget(blbl, new[] { "label" });

        // --- yUnit
        var yUnit = new Label { Halign = Align.Start, Hexpand = false };
        // The unit shown after the offset follows the view model's OutputUnit.
        _cd.Add(yUnit.AttachPropertyUp(_viewModel, () => yUnit.Text, () => _viewModel.OutputUnit));
        _th.ThemeWidget(yUnit, new[] { "label" });

        eqGrid.Attach(y, left: 0, top: 0, width: 1, height: 1);
        eqGrid.Attach(m, left: 1, top: 0, width: 1, height: 1);
        eqGrid.Attach(x, left: 2, top: 0, width: 1, height: 1);
        eqGrid.Attach(b, left: 3, top: 0, width: 1, height: 1);
        eqGrid.Attach(yUnit, left: 4, top: 0, width: 1, height: 1);
        eqGrid.Attach(mlbl, left: 1, top: 1, width: 1, height: 1);
        eqGrid.Attach(blbl, left: 3, top: 1, width: 1, height: 1);
        return eqGrid;
    }

    /// <summary>
    /// Wraps an 80×22 entry in a FixedBox. The entry starts with the "valid" class, and
    /// UpdateEntryValidity then toggles it whenever GradientValid changes.
    /// </summary>
    private Widget GradientEntry()
    {
        var tbd = new FixedBox(true, true)
        {
            WidthRequest = 80, HeightRequest = 22, MarginRight = 3, Hexpand = false, Halign = Align.Start, Vexpand = true,
            Valign = Align.Fill
        };
        _cd.Add(tbd);

        var m = new NoClickThroughEntry
        {
            HeightRequest = 22,
            HasFrame = true,
            Xalign = 0.5f
        };
        _cd.Add(m);

        _th.ThemeWidget(m, "entryBorder");
        _th.ThemeWidget(m, "valid");
        tbd.Add(m);

        // Binds the entry text to Gradient; the buffer handlers below carry typed edits into
        // Gradient.
        _cd.Add(m.AttachPropertyUp(_viewModel, () => m.Text, () => _viewModel.Gradient));

        _cd.Add(_viewModel.AttachMethodUp(() => _viewModel.GradientValid, updm));
        void updm(bool valid) => UpdateEntryValidity(valid, m);

        var buf = m.Buffer;
        // Both deletion and insertion are handled, so every kind of edit, including paste and
        // backspace, reaches the view model.
        buf.DeletedText += OnGradientTextDeleted;
        // Captures buf so that unhooking later targets the same buffer object that was subscribed.
        _cd.Add(Disposable.Create(() => buf.DeletedText -= OnGradientTextDeleted));
        buf.InsertedText += OnGradientTextInserted;
        _cd.Add(Disposable.Create(() => buf.InsertedText -= OnGradientTextInserted));

        return tbd;
    }

    /// <summary>
    /// Mirrors GradientEntry but works on Offset and OffsetValid and uses the offset handlers.
    /// </summary>
    private Widget OffsetEntry()
    {
        var tbd = new FixedBox(true, true)
        {
            WidthRequest = 80, HeightRequest = 22, MarginRight = 3, Hexpand = false, Halign = Align.Start, Vexpand = true,
            Valign = Align.Fill
        };
        _cd.Add(tbd);

        var b = new NoClickThroughEntry
        {
            HeightRequest = 22,
            HasFrame = true,
            Xalign = 0.5f
        };
        _cd.Add(b);

        _th.ThemeWidget(b, "entryBorder");
        _th.ThemeWidget(b, "valid");
        tbd.Add(b);

        _cd.Add(b.AttachPropertyUp(_viewModel, () => b.Text, () => _viewModel.Offset));
        _cd.Add(_viewModel.AttachMethodUp(() => _viewModel.OffsetValid, updb));
        void updb(bool valid) => UpdateEntryValidity(valid, b);

        var buf = b.Buffer;
        buf.DeletedText += OnOffsetTextDeleted;
        _cd.Add(Disposable.Create(() => buf.DeletedText -= OnOffsetTextDeleted));
        buf.InsertedText += OnOffsetTextInserted;
        _cd.Add(Disposable.Create(() => buf.InsertedText -= OnOffsetTextInserted));

        return tbd;
    }

    /// <summary>
    /// Builds the "Example" heading, a header row of Input/Output captions and the bordered table
    /// of example rows.
    /// </summary>
    private Widget Example()
    {
        var tblGrid = new Grid { Halign = Align.Center };

        var exampLbl = new Label { Halign = Align.Start, Hexpand = true, MarginBottom = 7 };
        _cd.Add(exampLbl.Localize("Probes.Example"));
        _th.ThemeWidget(exampLbl, new[] { "label" });

        var tblHdrGrid = new Grid();
        var hdrInpt = new Label { HeightRequest = 22, WidthRequest = 100 };
        _cd.Add(hdrInpt.Localize("Probes.ScalingEquationInput"));
        _th.ThemeWidget(hdrInpt, new[] { "label" });

        var hdrOpt = new Label { HeightRequest = 22, WidthRequest = 100 };
        _cd.Add(hdrOpt.Localize("Probes.ScalingEquationOutput"));
        _th.ThemeWidget(hdrOpt, new[] { "label" });

        tblHdrGrid.Attach(hdrInpt, left: 0, top: 0, width: 1, height: 1);
        tblHdrGrid.Attach(hdrOpt, left: 1, top: 0, width: 1, height: 1);

        var outer = new Grid { Halign = Align.Center };

        foreach (var row in _viewModel.TableItems)
        {
            // The index is shifted by one, so the first item (index 0) goes to top 1 and the
            // second to top 2.
            var idx = _viewModel.TableItems.IndexOf(row) + 1;
            outer.Attach(TableRow(row), left: 0, top: idx, width: 1, height: 1);
        }

        // The table grid is placed inside an EventBox themed "table", which draws the top grid
        // line above all rows.
        var evtBox = new EventBox { Hexpand = false, Halign = Align.Center };
        evtBox.Add(outer);
        _th.ThemeWidget(evtBox, new[] { "table" });
        tblGrid.Attach(exampLbl, left: 0, top: 0, width: 1, height: 1);
        tblGrid.Attach(tblHdrGrid, left: 0, top: 1, width: 1, height: 1);
        tblGrid.Attach(evtBox, left: 0, top: 2, width: 1, height: 1);

        return tblGrid;
    }

    /// <summary>
    /// Builds one two-cell row. The input label is bound to InputValue and the output label to
    /// OutputValue, and each label sits in a fixed-size box that draws its grid lines.
    /// </summary>
    private Widget TableRow(ProbeScalingExampleTableRowViewModel rowVm)
    {
        var row = new Grid();

        // --- input
        var lblInpt = new Label { HeightRequest = HEIGHT, WidthRequest = WIDTH };
        _cd.Add(lblInpt.Localize("Probes.ScalingEquationInput"));
        _cd.Add(lblInpt.AttachPropertyUp(rowVm, () => lblInpt.Text, () => rowVm.InputValue));
        _th.ThemeWidget(lblInpt, new[] { "label" });

        var tbdInput = new FixedBox(true, true) { HeightRequest = HEIGHT, WidthRequest = WIDTH };
        _cd.Add(tbdInput);
        tbdInput.Add(lblInpt);
        _th.ThemeWidget(tbdInput, new[] { "inputElement" });

        // --- output
        var lblOpt = new Label { HeightRequest = HEIGHT, WidthRequest = WIDTH, Ellipsize = EllipsizeMode.End};
        _cd.Add(lblOpt.Localize("Probes.ScalingEquationOutput"));
        _cd.Add(lblOpt.AttachPropertyUp(rowVm, () => lblOpt.Text, () => rowVm.OutputValue));
        _th.ThemeWidget(lblOpt, new[] { "label" });

        var tbdOpt = new FixedBox(true, true) { HeightRequest = HEIGHT, WidthRequest = WIDTH };
        _cd.Add(tbdOpt);
        tbdOpt.Add(lblOpt);
        _th.ThemeWidget(tbdOpt, new[] { "outputElement" });

        // --- adding

        row.Attach(tbdInput, left: 0, top: 0, width: 1, height: 1);
        row.Attach(tbdOpt, left: 1, top: 0, width: 1, height: 1);

        // Invalidated only after both bindings exist, so the row's values can reach the labels.
        rowVm.Invalidate();

        return row;
    }

    /// <summary>
    /// Makes sure the entry carries exactly one of "valid" or "invalid". For example, isValid false
    /// on an entry that has "valid" removes "valid" and adds "invalid", which switches the border
    /// colour from the template.
    /// </summary>
    private void UpdateEntryValidity(bool isValid, [NotNull] Entry entry)
    {
        if (isValid)
        {
            if (entry.StyleContext.HasClass("invalid"))
            {
                entry.StyleContext.RemoveClass("invalid");
            }

            entry.StyleContext.AddClass("valid");
            return;
        }

        if (entry.StyleContext.HasClass("valid"))
        {
            entry.StyleContext.RemoveClass("valid");
        }

        entry.StyleContext.AddClass("invalid");
    }

    #region mBuffer

    private void OnGradientTextDeleted(object o, DeletedTextArgs args) => OnGradientTextChanged(o as EntryBuffer);

    private void OnGradientTextInserted(object o, InsertedTextArgs args) => OnGradientTextChanged(o as EntryBuffer);

    /// <summary>
    /// The buffer can be null because the handlers cast the sender with as. The equality check
    /// skips the assignment when Gradient already holds the buffer's text, so the view model does
    /// not receive the same value again.
    /// </summary>
    private void OnGradientTextChanged(EntryBuffer buffer)
    {
        if (buffer == null)
        {
            return;
        }

        if (_viewModel.Gradient != buffer.Text)
        {
            _viewModel.Gradient = buffer.Text;
        }
    }

    #endregion

    #region bBuffer

    private void OnOffsetTextDeleted(object o, DeletedTextArgs args) => OnOffsetTextChanged(o as EntryBuffer);

    private void OnOffsetTextInserted(object o, InsertedTextArgs args) => OnOffsetTextChanged(o as EntryBuffer);

    /// <summary>
    /// Same steps as OnGradientTextChanged, applied to Offset.
    /// </summary>
    private void OnOffsetTextChanged(EntryBuffer buffer)
    {
        if (buffer == null)
        {
            return;
        }

        if (_viewModel.Offset != buffer.Text)
        {
            _viewModel.Offset = buffer.Text;
        }
    }

    #endregion

    /// <summary>
    /// The collected disposables are released only on an explicit dispose; the base class then
    /// tears down the widget itself.
    /// </summary>
    protected override void Dispose(bool disposing)
    {
        if (disposing)
        {
            _cd.Dispose();
        }

        base.Dispose(disposing);
    }
}
