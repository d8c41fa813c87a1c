/*
 * Builds a vertical editor from a four-column table of label and control pairs: selectors for
 * source, direction and condition on the left, and value entries for two thresholds, hysteresis,
 * minimum and maximum time on the right. Below the table come a framed diagram image and a framed,
 * wrapped description label. The Populate and Set methods fill the selectors and choose their
 * entries, and the Visible properties switch widget sensitivity. Once a view is supplied, selector
 * changes call Select methods on the view, and value changes are written to the trigger it
 * returns. SetTriggerDiagramAndDescription renders the diagram off-screen with GDI+ and shows the
 * result as a pixbuf.
 */
using System.Linq;

namespace Velbebex
{
    internal partial class SmartTriggerEditor : Gtk.VBox, ISmartTriggerEditor
    {
        public SmartTriggerEditor()
        {
            triggerDiagramBlank = new Gtk.Image();
            triggerTypeLabel = new Gtk.Label();
            // The row count comes from a constant, and the four columns hold a left label and
            // control and a right label and control.
            var table1 = new Gtk.Table((uint)Constants.GetInt32(11), 4, false);

            // uintAdj is the table row being filled. The rows run as source/threshold 1 at row 0,
            // direction/threshold 2 at row 1 and condition/hysteresis at row 2, with minimum time
            // at row 3 and maximum time at row 4 in the right-hand columns only.
            uint uintAdj = 0;
            var resources = new System.Resources.ResourceManager(typeof(TriggerResources));

            var sourceLabel = new Gtk.Label(resources.GetString("vv"));
            sourceLabel.SetAlignment(Constants.GetSingle(2), Constants.GetSingle(1));
            table1.Attach(sourceLabel, 0, 1, uintAdj, uintAdj + 1, Gtk.AttachOptions.Fill, Gtk.AttachOptions.Fill, 2, 2);
            sourceDisplay = new EnumSelector<string>();
            table1.Attach(sourceDisplay, 1, 2, uintAdj, uintAdj + 1, Gtk.AttachOptions.Fill, Gtk.AttachOptions.Fill, 2, 2);

            var thresholdLabel = new Gtk.Label(resources.GetString("tn"));
            thresholdLabel.SetAlignment(Constants.GetSingle(2), Constants.GetSingle(1));
            table1.Attach(thresholdLabel, 2, 3, uintAdj, uintAdj + 1, Gtk.AttachOptions.Fill, Gtk.AttachOptions.Fill, 2, 2);
            threshold1Display = new PlotArea(string.Empty, false, Constants.GetInt32(6));
            table1.Attach(threshold1Display, 3, 4, uintAdj, uintAdj + 1, Gtk.AttachOptions.Fill, Gtk.AttachOptions.Fill, 2, 2);

            uintAdj += 1;
            // This text is kept so that SetDirectionLabel can restore it. For example,
            // SetDirectionLabel("") puts this construction-time text back.
            directionLabelStringBeforeDirectionLabelSet = resources.GetString("uz");
            directionLabel = new Gtk.Label(directionLabelStringBeforeDirectionLabelSet);
            directionLabel.SetAlignment(Constants.GetSingle(2), Constants.GetSingle(1));
            table1.Attach(directionLabel, 0, 1, uintAdj, uintAdj + 1, Gtk.AttachOptions.Fill, Gtk.AttachOptions.Fill, 2, 2);
            directionDisplay = new EnumSelector<string>();
            table1.Attach(directionDisplay, 1, 2, uintAdj, uintAdj + 1, Gtk.AttachOptions.Fill, Gtk.AttachOptions.Fill, 2, 2);

            var threshold2Label = new Gtk.Label(resources.GetString("um"));
            threshold2Label.SetAlignment(Constants.GetSingle(2), Constants.GetSingle(1));
            table1.Attach(threshold2Label, 2, 3, uintAdj, uintAdj + 1, Gtk.AttachOptions.Fill, Gtk.AttachOptions.Fill, 2, 2);
            threshold2Display = new PlotArea(string.Empty, false, Constants.GetInt32(6));
            table1.Attach(threshold2Display, 3, 4, uintAdj, uintAdj + 1, Gtk.AttachOptions.Fill, Gtk.AttachOptions.Fill, 2, 2);

            uintAdj += 1;
            var conditionLabel = new Gtk.Label(resources.GetString("th"));
            conditionLabel.SetAlignment(Constants.GetSingle(2), Constants.GetSingle(1));
            table1.Attach(conditionLabel, 0, 1, uintAdj, uintAdj + 1, Gtk.AttachOptions.Fill, Gtk.AttachOptions.Fill, 2, 2);
            conditionDisplay = new EnumSelector<string>();
            table1.Attach(conditionDisplay, 1, 2, uintAdj, uintAdj + 1, Gtk.AttachOptions.Fill, Gtk.AttachOptions.Fill, 2, 2);

            var hysteresisLabel = new Gtk.Label(resources.GetString("uj"));
            hysteresisLabel.SetAlignment(Constants.GetSingle(2), Constants.GetSingle(1));
            table1.Attach(hysteresisLabel, 2, 3, uintAdj, uintAdj + 1, Gtk.AttachOptions.Fill, Gtk.AttachOptions.Fill, 2, 2);
            hysteresisDisplay = new PlotArea(string.Empty, true, Constants.GetInt32(6));
            table1.Attach(hysteresisDisplay, 3, 4, uintAdj, uintAdj + 1, Gtk.AttachOptions.Fill, Gtk.AttachOptions.Fill, 2, 2);
            uintAdj += 1;

            var minTimeLabel = new Gtk.Label(resources.GetString("ut"));
            minTimeLabel.SetAlignment(Constants.GetSingle(2), Constants.GetSingle(1));
            table1.Attach(minTimeLabel, 2, 3, uintAdj, uintAdj + 1, Gtk.AttachOptions.Fill, Gtk.AttachOptions.Fill, 2, 2);
            minTimeDisplay = new PlotArea(string.Empty, false, Constants.GetInt32(6));
            table1.Attach(minTimeDisplay, 3, 4, uintAdj, uintAdj + 1, Gtk.AttachOptions.Fill, Gtk.AttachOptions.Fill, 2, 2);
            uintAdj += 1;

            var maxTimeLabel = new Gtk.Label(resources.GetString("uy"));
            maxTimeLabel.SetAlignment(Constants.GetSingle(2), Constants.GetSingle(1));
            table1.Attach(maxTimeLabel, 2, 3, uintAdj, uintAdj + 1, Gtk.AttachOptions.Fill, Gtk.AttachOptions.Fill, 2, 2);
            maxTimeDisplay = new PlotArea(string.Empty, false, Constants.GetInt32(6));
            table1.Attach(maxTimeDisplay, 3, 4, uintAdj, uintAdj + 1, Gtk.AttachOptions.Fill, Gtk.AttachOptions.Fill, 2, 2);

            // Every string has already been read at this point, so the manager's resources can be
            // released.
            resources.ReleaseAllResources();

            PackStart(table1, false, false, 2);
            var triggerDiagram = new Gtk.Frame();
            PackStart(triggerDiagram, false, false, 2);
            triggerDiagram.Add(triggerDiagramBlank);
            var triggerDescription = new Gtk.Frame();
            PackStart(triggerDescription, false, false, 2);
            triggerTypeLabel.LineWrap = true;
            triggerTypeLabel.SetPadding(2, 2);
            triggerDescription.Add(triggerTypeLabel);
        }

        public void PopulateSources(System.Collections.Generic.IEnumerable<string> sources)
        {
            // The sequence is enumerated once here into an array. The same applies to directions
            // and conditions below.
            sourceDisplay.SetItems(sources.ToArray());
        }

        public void PopulateDirections(System.Collections.Generic.IEnumerable<string> directions)
        {
            directionDisplay.SetItems(directions.ToArray());
        }

        public void PopulateConditions(System.Collections.Generic.IEnumerable<string> choices)
        {
            conditionDisplay.SetItems(choices.ToArray());
        }

        public void SetSource(int sourceIndex)
        {
            sourceDisplay.Active = sourceIndex;
        }

        public void SetDirection(int index)
        {
            directionDisplay.Active = index;
        }

        public void SetSmartView(ISmartTriggerView smartView)
        {
            // Handlers are attached only when the previous view was null. Later calls replace the
            // target, which the handlers read from the field. Each change from null back to a view
            // adds one more subscription.
            bool wasNull = smartTriggerView is null;
            smartTriggerView = smartView;
            if (!wasNull)
                return;

            sourceDisplay.Changed += OnSourceChanged;
            directionDisplay.Changed += OnDirectionChanged;
            threshold1Display.ValueChanged += OnThreshold1Changed;
            threshold2Display.ValueChanged += OnThreshold2Changed;
            hysteresisDisplay.ValueChanged += OnHysteresisChanged;
            minTimeDisplay.ValueChanged += OnMinTimeChanged;
            maxTimeDisplay.ValueChanged += OnMaxTimeChanged;
        }

        public void SetAdditionalSmartView(IAdditionalSmartTriggerView smartView)
        {
            // Same rule as SetSmartView: the condition handler is attached on each change from
            // null to a view.
            bool wasNull = this.additionalSmartTriggerView is null;
            this.additionalSmartTriggerView = smartView;
            if (wasNull)
            {
                this.conditionDisplay.Changed += this.OnConditionChanged;
            }
        }

        public void SetDirectionLabel(string directionLabelText)
        {
            directionLabel.Text = string.IsNullOrEmpty(directionLabelText) ? directionLabelStringBeforeDirectionLabelSet : directionLabelText;
        }

        public void SetCondition(int index)
        {
            conditionDisplay.Active = index;
        }

        public void SuspendControlStateUpdates()
        {
        }

        public void ResumeControlStateUpdates()
        {
        }

        /// <summary>
        /// This only stores the flag. It takes effect the next time SetTriggerDiagramAndDescription
        /// renders, where false draws the diagram in its disabled style.
        /// </summary>
        public bool Enabled
        {
            get
            {
                return ctrlEnabled;
            }
            set
            {
                ctrlEnabled = value;
            }
        }

        /// <summary>
        /// This property and the other Visible properties below set Sensitive, so the control stays
        /// shown but cannot be used when false.
        /// </summary>
        public bool PwqTypeVisible
        {
            get
            {
                return conditionDisplay.Sensitive;
            }
            set
            {
                conditionDisplay.Sensitive = value;
            }
        }

        public bool DirectionVisible
        {
            get
            {
                return directionDisplay.Sensitive;
            }
            set
            {
                directionDisplay.Sensitive = value;
            }
        }

        public bool Threshold1Readonly
        {
            get
            {
                return threshold1Readonly;
            }
            set
            {
                threshold1Readonly = value;
            }
        }

        public bool Threshold1Visible
        {
            get
            {
                return threshold1Display.Sensitive;
            }
            set
            {
                threshold1Display.Sensitive = value;
            }
        }

        public bool Threshold2Visible
        {
            get
            {
                return threshold2Display.Sensitive;
            }
            set
            {
                threshold2Display.Sensitive = value;
            }
        }

        public bool HysteresisVisible
        {
            get
            {
                return hysteresisDisplay.Sensitive;
            }
            set
            {
                hysteresisDisplay.Sensitive = value;
            }
        }

        public bool Time1Visible
        {
            get
            {
                return minTimeDisplay.Sensitive;
            }
            set
            {
                minTimeDisplay.Sensitive = value;
            }
        }

        public bool Time2Visible
        {
            get
            {
                return maxTimeDisplay.Sensitive;
            }
            set
            {
                maxTimeDisplay.Sensitive = value;
            }
        }

        public void SetTriggerDiagramAndDescription(TriggerDiagram.Elements.Diagram diagram, string description)
        {
            // A null diagram leaves the previous image and description in place.
            if (diagram is null)
                return;

            var imageSize = new System.Drawing.Size(Constants.GetInt32(63), Constants.GetInt32(66));
            // The layout is fitted to a rectangle that starts at the origin and matches the bitmap
            // size, so the render fills the bitmap exactly.
            diagram.EvaluateLayout(new
                System.Drawing.RectangleF(System.Drawing.PointF.Empty, new System.Drawing.SizeF(imageSize)), 9, Constants.GetInt32(51));
            // The pixbuf is made inside both using blocks, before the bitmap and graphics are
            // disposed.
            using (var bmp = new System.Drawing.Bitmap(imageSize.Width, imageSize.Height))
            using (var gfx = System.Drawing.Graphics.FromImage(bmp))
            {
                var renderer = new TriggerDiagram.Rendering.GdiPlusRenderer(gfx);
                renderer.DrawDisabled = !Enabled;
                diagram.Render(renderer);
                triggerDiagramBlank.Pixbuf = ImageConverter.ToPixbuf(bmp);
            }

            triggerTypeLabel.Text = description;
        }

        private void OnSourceChanged(object sender, System.EventArgs e)
        {
            // A negative Active index, meaning no entry is chosen, is not forwarded to the view.
            if (sourceDisplay.Active >= 0)
                smartTriggerView.SelectSource(sourceDisplay.Active);
        }

        private void OnDirectionChanged(object sender, System.EventArgs e)
        {
            if (directionDisplay.Active >= 0)
                smartTriggerView.SelectDirection(directionDisplay.Active);
        }

        private void OnConditionChanged(object sender, System.EventArgs e)
        {
            // Unlike the source and direction handlers, this one checks for a view itself and
            // forwards any index, negative ones included.
            if (!(this.additionalSmartTriggerView is null))
            {
                this.additionalSmartTriggerView.SelectCondition(this.conditionDisplay.Active);
            }
        }

        private void OnMaxTimeChanged(object sender, System.EventArgs e)
        {
            // The entry's Value goes straight into the trigger. Only the hysteresis handler
            // unwraps its Value and then refreshes the view.
            smartTriggerView.GetTrigger().PulseTime2 = maxTimeDisplay.Value;
        }

        private void OnMinTimeChanged(object sender, System.EventArgs e)
        {
            smartTriggerView.GetTrigger().PulseTime1 = minTimeDisplay.Value;
        }

        private void OnHysteresisChanged(object sender, System.EventArgs e)
        {
            // The inner .Value throws InvalidOperationException if the entry holds no value.
            // Refresh runs only after the hysteresis has been stored.
            smartTriggerView.GetTrigger().Hysteresis = hysteresisDisplay.Value.Value;
            smartTriggerView.Refresh();
        }

        private void OnThreshold2Changed(object sender, System.EventArgs e)
        {
            smartTriggerView.GetTrigger().Threshold2Scaled = threshold2Display.Value;
        }

        private void OnThreshold1Changed(object sender, System.EventArgs e)
        {
            smartTriggerView.GetTrigger().Threshold1Scaled = threshold1Display.Value;
        }
    }
}
