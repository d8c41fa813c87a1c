/*
 * Shows a dialog for picking a channel and a sample range to import, and hands every user choice
 * to an import presenter. The constructor attaches itself to the presenter, then builds the
 * widgets with localized strings and fills the channel list and initial ranges. Only after that
 * does it subscribe to channel and spin-button changes, so the initial filling raises no
 * OnChannelChanged, SetFromSample or SetToSample calls. The presenter reads and updates the
 * widgets through the interface properties at the end of the class. OK passes control to the
 * presenter and then destroys the dialog, while Cancel only destroys it.
 */
#region using

using System;
using System.Linq;
using System.Resources;

#endregion

namespace Velbebex
{
    internal partial class SampleImportDialog : Gtk.Dialog, IImportDialogView
    {
        public SampleImportDialog(Gtk.Window c, IImportPresenter e, Action<bool> p) : base("", c, Gtk.DialogFlags.DestroyWithParent)
        {
            _presenter = e;
            TransientFor = c;
            // The view is attached before any widget exists, so the widget fields behind the
            // interface properties are still unassigned at this point.
            e.AttachView(this, p);
            ResourceManager ar = null;
            ar = new ResourceManager(typeof(ImportDialogResources));
            Title = ar.GetString("DecimationSelectionDialog");
            Gtk.HBox hbox2 = new Gtk.HBox();
            VBox.PackStart(hbox2, false, false, 0);
            Gtk.Label labelChannel = new Gtk.Label(ar.GetString("LabelImportedSamples"));
            hbox2.PackStart(labelChannel, false, false, 0);

            _channelCombo = new ComboBox<Channel>();
            hbox2.PackStart(_channelCombo, false, false, 0);
            Gtk.Frame framewidget3 = new Gtk.Frame(ar.GetString("FrameSampleRange"));
            VBox.PackStart(framewidget3, false, false, 0);
            Gtk.VBox vbox3 = new Gtk.VBox();
            framewidget3.Add(vbox3);
            Gtk.Table table2 = new Gtk.Table(2, 3, false);
            vbox3.PackStart(table2);
            _radioBetweenSamples = new RadioBoxItem(null, ar.GetString("RadioSamplesBetween"));
            table2.Attach(_radioBetweenSamples, 0, 1, 0, 1, Gtk.AttachOptions.Fill, Gtk.AttachOptions.Fill, 2, 2);
            _radioBetweenSamples.Clicked += _presenter.OnRadioBetweenSamplesClicked;
            _radioBetweenCursors = new RadioBoxItem(_radioBetweenSamples, ar.GetString("RadioCursorBetween"));
            table2.Attach(_radioBetweenCursors, 0, 1, 1, 2, Gtk.AttachOptions.Fill, Gtk.AttachOptions.Fill, 2, 2);
            _radioBetweenCursors.Clicked += _presenter.OnRadioBetweenCursorsClicked;
            _fromSample = new RangeSpinButton();
            table2.Attach(_fromSample, 1, 2, 0, 1, Gtk.AttachOptions.Fill, Gtk.AttachOptions.Fill, 2, 2);
            _toSample = new RangeSpinButton();
            table2.Attach(_toSample, 2, 3, 0, 1, Gtk.AttachOptions.Fill, Gtk.AttachOptions.Fill, 2, 2);
            _labelTotalSamplesAvailable = new TextLabel(ar.GetString("LabelTotalSamplesAvailable"));
            _labelTotalSamplesAvailable.SetAlignment(0f, 0.5f);
            vbox3.PackStart(_labelTotalSamplesAvailable, false, false, 0);

            Gtk.Frame framewidget12 = new Gtk.Frame(ar.GetString("FrameSelectedInterval"));
            VBox.PackStart(framewidget12, false, false, 0);
            Gtk.VBox vbox4 = new Gtk.VBox(false, 3);
            framewidget12.Add(vbox4);
            _labelTotalImportedSamples = new TextLabel(ar.GetString("LabelSelectedSamples"));
            _labelTotalImportedSamples.SetAlignment(0f, 0.5f);
            vbox4.PackStart(_labelTotalImportedSamples, false, false, 0);
            _labelMaxAllowed = new TextLabel(ar.GetString("LabelMaxAllowed"));
            _labelMaxAllowed.SetAlignment(0f, 0.5f);
            vbox4.PackStart(_labelMaxAllowed, false, false, 0);
            _labelDecimationStatus = new TextLabel(string.Empty);
            _labelDecimationStatus.SetAlignment(0f, 0.5f);
            vbox4.PackStart(_labelDecimationStatus, false, false, 0);
            // No string lookups follow this call, so the cached resource sets can be freed; a
            // later GetString would simply load them again.
            ar.ReleaseAllResources();

            Gtk.HBox hbox5 = new Gtk.HBox();
            VBox.PackStart(hbox5, false, false, 0);
            _okButton = new ActionButton(Gtk.Stock.Ok);
            _okButton.Clicked += OnOkClicked;
            hbox5.PackStart(_okButton, false, false, 0);
            Gtk.Button button2 = new Gtk.Button(Gtk.Stock.Cancel);
            button2.Clicked += OnCancelClicked;
            hbox5.PackStart(button2, false, false, 0);

            PopulateChannels();
            // The handler is invoked directly with null sender and arguments to start the dialog
            // in "samples between" mode. It therefore has to tolerate null arguments. This runs
            // before OnChannelChanged is subscribed.
            _presenter.OnRadioBetweenSamplesClicked(null, null);
            _channelCombo.Changed += _presenter.OnChannelChanged;
            _fromSample.ValueChanged += OnFromSampleChanged;
            _toSample.ValueChanged += OnToSampleChanged;
        }

        /// <summary>
        /// Each change of the lower bound is passed to the presenter as an integer.
        /// </summary>
        private void OnFromSampleChanged(object c, EventArgs e)
        {
            _presenter.SetFromSample(_fromSample.ValueAsInt);
        }

        /// <summary>
        /// Each change of the upper bound is passed to the presenter as an integer.
        /// </summary>
        private void OnToSampleChanged(object c, EventArgs e)
        {
            _presenter.SetToSample(_toSample.ValueAsInt);
        }

        private void OnOkClicked(object c, EventArgs e)
        {
            // The presenter handles OK before Destroy, so the widgets are still alive while it
            // reads them.
            _presenter.OnOkClicked(c, e);
            Destroy();
        }

        private void OnCancelClicked(object c, EventArgs e)
        {
            Destroy();
        }

        private void PopulateChannels()
        {
            var cb = _channelCombo;
            cb.SetItems(_presenter.GetChannels().ToArray());

            _channelCombo.SelectedItem = _presenter.GetSelectedChannel();
            // If the presenter's selected channel is not in the list, no item becomes active
            // (Active < 0). In that case the first channel is chosen and reported back so the
            // presenter and the combo agree. With an empty list nothing is selected.
            if (_channelCombo.Active < 0 && _channelCombo.ItemCount > 0)
            {
                _channelCombo.Active = 0;
                _presenter.SetSelectedChannel(_channelCombo.SelectedItem);
            }

            // The upper range is set first because the lower range is derived from it. The lower
            // maximum stays one below the upper maximum. Example: with a last sample of 999, To
            // spans 2..1000 and From spans 1..999, and the defaults From = 1 and To = 1000 select
            // everything.
            ToSample.Range = new ValueRange<int>(2, _presenter.GetLastSample() + 1);
            FromSample.Range = new ValueRange<int>(1, ToSample.Maximum - 1);
            FromSample.Value = 1;
            ToSample.Value = ToSample.Maximum;
        }

        public object ComboChannelsSelectedItem => _channelCombo.SelectedItem;

        public ICheckableTextItem RadioBetweenSamples => _radioBetweenSamples;

        public ICheckableTextItem RadioBetweenCursors => _radioBetweenCursors;

        public INumericSpin<int> FromSample => _fromSample;

        public INumericSpin<int> ToSample => _toSample;

        public IButton OkButton => _okButton;

        public ILabel LabelDecimationStatus => _labelDecimationStatus;

        public ILabel LabelTotalSamplesAvailable => _labelTotalSamplesAvailable;

        public ILabel LabelTotalImportedSamples => _labelTotalImportedSamples;

        public ILabel LabelMaxAllowed => _labelMaxAllowed;

        public void SetErrorOkButton(string message)
        {}

        public void SetErrorRadioBetweenSamples(string message)
        {}

        public void SetErrorRadioBetweenCursors(string message)
        {}
    }
}
