/*
 * Shows a themed button that, when released, opens a popover whose grid holds one located view per
 * item of the view model's Fields collection. The grid is built once at construction and rebuilt
 * from scratch on every collection change, so it mirrors the whole list rather than applying
 * incremental edits. Views built for the grid are tracked in cds and disposed on each rebuild,
 * while the popover and CSS provider stay in uiDisposables for the widget's lifetime. Dispose
 * detaches the collection handler before tearing down both groups.
 */
using System;
using System.Collections.Generic;
using System.Reactive.Disposables;
using Gdk;
using Gtk;
using Velbebex.ViewModels.SerialDecoding.Table.Controls.Fields;
using Velbebex.MVVM.ViewLocation;
using Velbebex.MVVM.IoC;
using GarraRio.GTK.Controls.Themed;
using GarraRio.GTK.Helpers;
using GarraRio.GTK.Helpers.Theme;
using GarraRioViews;

namespace GarraRio.GTK.SerialDecoding.Table.Controls.Fields
{
    public class SerialDecodingFieldsView : ThemedImageLabelButton
    {
        #region Private properties
        #region UI
        private ThemedPopover serialDecodingFieldsViewColumnsPopover;
        private Grid serialDecodingFieldsViewColumnsPopoverGrid;

        private readonly SerialDecodingFieldsViewModel viewModel;
        private readonly IViewLocator vl = VelbebexIoC.Default.Resolve<IViewLocator>(VelbebexIoC.DefaultInstanceName);
        /// <summary>
        /// Holds only the per-item views of the current grid build; it is emptied and disposed on
        /// each rebuild.
        /// </summary>
        private readonly CompositeDisposable cds = new CompositeDisposable();
        private readonly CompositeDisposable uiDisposables = new CompositeDisposable();
        #endregion UI
        #endregion Private properties

        #region Constructor
        public SerialDecodingFieldsView(SerialDecodingFieldsViewModel vm) : base("SerialDecoding._viewColumnsSubMenu.Text",
                                                                                 "IconsImages.SerialDecoding_FieldsMid_104x64",
                                                                                 PositionType.Right, false, 24, 16,
                                                                                 Align.Center, Align.Center, 5, 5, "mediumFont") 
        {
            viewModel = vm;

            // Initialize must run before MakeBindings because BuildColumnsPopover attaches views
            // into the grid that Initialize creates.
            Initialize();
            MakeBindings();
        }
        #endregion Constructor

        #region Private Methods
        #region Initialization
        private void Initialize()
        {
            Rounded = true;

            HeightRequest = 22;
            WidthRequest = 40;
            Hexpand = false;

            serialDecodingFieldsViewColumnsPopoverGrid = 
                new Grid { ColumnHomogeneous = true, RowHomogeneous = true };

            serialDecodingFieldsViewColumnsPopover =
                new ThemedPopover(this)
                {
                    Position = PositionType.Top,
                    Child = serialDecodingFieldsViewColumnsPopoverGrid
                };
            uiDisposables.Add(serialDecodingFieldsViewColumnsPopover);

            ApplyStyling();
        }

        private void ApplyStyling()
        {
            const string rChlStyleCSS = @"
@define-color fv_fg_normal {{ButtonNormalForegroundColor}};
@define-color fv_fg_pressed {{ButtonPressedForegroundColor}};
@define-color fv_fg_disabled {{ButtonDisabledForegroundColor}};
@define-color fv_fg_hover {{ButtonHoverForegroundColor}};

@define-color fv_bg_normal {{ButtonNormalBackgroundColor}};
@define-color fv_bg_pressed {{ButtonPressedBackgroundColor}};
@define-color fv_bg_disabled {{ButtonDisabledBackgroundColor}};
@define-color fv_bg_hover {{ButtonHoverBackgroundColor}};

@define-color fv_border_normal {{ButtonNormalBorderColor}};
@define-color fv_border_disabled {{ButtonDisabledBorderColor}};

.fv {
  color: @fv_fg_normal;
  background: @fv_bg_normal;
  border-radius: {{$normalCornerRadius}};
  border: 1px solid @fv_border_normal;
  padding: 2px;
}

.fv:hover {
  color: @fv_fg_hover;
  background: @fv_bg_hover;
}

.fv:active {
  color: @fv_fg_pressed;
  background: @fv_bg_pressed;
}

.fv:{{$disabled}} {
  color: @fv_fg_normal;
  background: @fv_bg_normal;
}

.fv_grid {
  padding: 1px;
}
";

            VariableSubstitutionEngine rChlEngine = new VariableSubstitutionEngine();
            // Fills the {{$disabled}} placeholder in the .fv rule: the entry tied to GTK 3.18
            // yields the older insensitive pseudo-class, and the null-version entry yields
            // disabled.
            rChlEngine.Define("disabled", new List<VariableMapping>{
                new VariableMapping(new GtkVersion(3, 18, null), "insensitive"),
                new VariableMapping(null, "disabled")
            });

            ThemeCssProvider rtChl = new ThemeCssProvider(rChlStyleCSS, rChlEngine);
            uiDisposables.Add(rtChl);

            rtChl.ThemeWidget(this, "fv", false);

            rtChl.ThemeWidget(serialDecodingFieldsViewColumnsPopoverGrid, "fv_grid", false);
        }

        private void MakeBindings()
        {
            viewModel.Fields.CollectionChanged += OnColumnsCollectionChanged;

            BuildColumnsPopover();
        }

        private void OnColumnsCollectionChanged(object sender,
                                                 System.Collections.Specialized.NotifyCollectionChangedEventArgs e)
        {
            // Clearing first keeps old views from staying attached alongside the new ones, since
            // the build only appends.
            ClearChannelsPopoverContents();

            BuildColumnsPopover();
        }
        #endregion Initialization

        #region Config window popovers
        private void ClearChannelsPopoverContents()
        {
            while (serialDecodingFieldsViewColumnsPopoverGrid.Children.Length > 0)
                serialDecodingFieldsViewColumnsPopoverGrid.Remove(serialDecodingFieldsViewColumnsPopoverGrid.Children[0]);
            // Clear on a CompositeDisposable disposes every tracked view as well as forgetting it.
            cds.Clear();
        }

        private void BuildColumnsPopover()
        {
            // With no fields the grid stays empty, so the popover opens with nothing inside.
            if (viewModel.Fields.Count < 1) return;

            int nCol = viewModel.Fields.Count;

            // Ceiling of nCol / 8 gives the number of groups needed when each holds at most eight
            // fields; for example, 10 fields give 2.
            int rPerCol = nCol / 8 + (nCol % 8 > 0 ? 1 : 0);

            // Spreads the fields evenly over those groups, capped at eight per group; 10 fields
            // over 2 groups give 5.
            int aCol = (int)Math.Min(8, Math.Ceiling((double)nCol / (double)rPerCol));

            for (int col = 0; col < nCol; col++)
            {
                SerialDecodingFieldItemViewModel channel = viewModel.Fields[col];
                Widget view = vl.CreateView(channel.GetType(), channel) as Widget;
                // A missing or non-widget view is skipped, but its index still counts, so its cell
                // stays empty.
                if (view == null) continue;

                view.Margin = 1;
                cds.Add(view);

                // Grid.Attach takes left then top, so rPos picks the grid column and cPos the row:
                // each run of aCol fields fills one column top to bottom, e.g. with aCol 5, field
                // 7 lands in column 1, row 2.
                int rPos = col / aCol;
                int cPos = col % aCol;

                serialDecodingFieldsViewColumnsPopoverGrid.Attach(view, rPos, cPos, 1, 1);
            }
        }
        #endregion Config window popovers

        #region Event Handlers
        protected override bool OnButtonReleaseEvent(EventButton evnt)
        {
            // Shows the popover on every release, then lets the base button handle the event as
            // usual.
            serialDecodingFieldsViewColumnsPopover.ShowAll();
            return base.OnButtonReleaseEvent(evnt);
        }

        private void CloseColumnsPopover()
        {
            serialDecodingFieldsViewColumnsPopover.Hide();
        }
        #endregion Event Handlers
        #endregion Private Methods

        #region Protected Methods
        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                // Unsubscribing first stops a collection change during teardown from rebuilding
                // into a disposed grid.
                viewModel.Fields.CollectionChanged -= OnColumnsCollectionChanged;

                if (serialDecodingFieldsViewColumnsPopover != null)
                    CloseColumnsPopover();

                uiDisposables.Dispose();

                cds.Dispose();
            }

            base.Dispose(disposing);
        }
        #endregion Protected Methods
    }
}
