/*
 * Builds one sub-panel per editor mode once, all over the same model, with the from-channel panel
 * also given the capture session. It exposes whichever panel matches the model's Mode as Content.
 * On each model change, Content is raised only when the chosen panel object differs from the last
 * one raised, so edits within one mode do not make the view swap panels.
 */
using System;
using Velbebex.GarraRio.Model.Capture;
using Velbebex.GarraRio.Model.SignalGenerator;
using Velbebex.MVVM.Base;
using Velbebex.ViewModels.Awg.OptionsPanel;

namespace Velbebex.ViewModels.Awg
{
    /// <summary>The options panel beside the AWG graph; its content follows the editor mode.</summary>
    public class AwgOptionsPanelViewModel : ViewModelBase
    {
        private readonly AwgEditorModel _model;

        public AwgOptionsPanelViewModel(AwgEditorModel model, CaptureSession session)
        {
            _model = model;
            Standard = new AwgStandardOptionsPanelViewModel(model);
            Draw = new AwgDrawOptionsPanelViewModel(model);
            FromChannel = new AwgFromChannelOptionsPanelViewModel(model, session);
            BitStream = new AwgBitStreamOptionsPanelViewModel(model);
            Edit = new AwgEditOptionsPanelViewModel(model);
            _model.Changed += OnChanged;
        }

        public AwgStandardOptionsPanelViewModel Standard { get; }

        public AwgDrawOptionsPanelViewModel Draw { get; }

        public AwgFromChannelOptionsPanelViewModel FromChannel { get; }

        public AwgBitStreamOptionsPanelViewModel BitStream { get; }

        public AwgEditOptionsPanelViewModel Edit { get; }

        public ViewModelBase Content
        {
            get
            {
                // Any mode not listed, Standard included, falls back to the Standard panel.
                switch (_model.Mode)
                {
                    case AwgInteractionMode.Draw: return Draw;
                    case AwgInteractionMode.FromChannel: return FromChannel;
                    case AwgInteractionMode.BitStream: return BitStream;
                    case AwgInteractionMode.Edit: return Edit;
                    default: return Standard;
                }
            }
        }

        /// <summary>
        /// Constant: the panel is never hidden.
        /// </summary>
        public bool ShowPanel => true;

        /// <summary>
        /// Starts null, so the first model change always raises Content.
        /// </summary>
        private ViewModelBase _lastContent;

        private void OnChanged(object sender, EventArgs e)
        {
            // Compares panel instances; since each panel is created once, a change of object means
            // the mode moved to a different panel.
            if (ReferenceEquals(_lastContent, Content)) return;
            _lastContent = Content;
            RaisePropertyChanged(nameof(Content));
        }

        protected override void Dispose(bool disposing)
        {
            // Detaches from the model; the sub-panels are not disposed here.
            if (disposing) _model.Changed -= OnChanged;
            base.Dispose(disposing);
        }
    }
}
