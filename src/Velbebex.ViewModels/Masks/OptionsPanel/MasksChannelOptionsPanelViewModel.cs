/*
 * Assembles the editor's channel options from four parts: source choice, generate command, X
 * tolerance and Y tolerance. Each part is built on the same MasksModel and follows the model by
 * itself, so this container does nothing on a model change. It owns the parts, creating them in
 * the constructor and disposing them with itself.
 */
using System;
using System.Linq;
using System.Windows.Input;
using Velbebex.Common.Types.Collections;
using Velbebex.GarraRio.Model.Masks;
using Velbebex.MVVM.Commands;
using Velbebex.ViewModels.Base;
using Velbebex.ViewModels.Masks.OptionsPanel.Channel;

namespace Velbebex.ViewModels.Masks.OptionsPanel
{
    /// <summary>
    /// The editor's channel options: source, generate, X and Y tolerances.
    /// </summary>
    public class MasksChannelOptionsPanelViewModel : MasksModelViewModelBase
    {
        public MasksChannelOptionsPanelViewModel(MasksModel model = null) : base(model)
        {
            // All four receive the base class's Model, so a change made in one part reaches the
            // others through that shared model.
            MaskCreatorSourceViewModel = new MaskCreatorSourceViewModel(Model);
            MaskCreatorGenerateViewModel = new MaskCreatorGenerateViewModel(Model);
            MaskCreatorXAxisViewModel = new MaskCreatorXAxisViewModel(Model);
            MaskCreatorYAxisViewModel = new MaskCreatorYAxisViewModel(Model);
        }

        public MaskCreatorSourceViewModel MaskCreatorSourceViewModel { get; }

        public MaskCreatorGenerateViewModel MaskCreatorGenerateViewModel { get; }

        public MaskCreatorXAxisViewModel MaskCreatorXAxisViewModel { get; }

        public MaskCreatorYAxisViewModel MaskCreatorYAxisViewModel { get; }

        /// <summary>
        /// Nothing to refresh here; each part reacts to the model on its own.
        /// </summary>
        protected override void OnModelChanged(string propertyName)
        {
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                // Every part is disposed so each releases its own model handlers.
                MaskCreatorSourceViewModel.Dispose();
                MaskCreatorGenerateViewModel.Dispose();
                MaskCreatorXAxisViewModel.Dispose();
                MaskCreatorYAxisViewModel.Dispose();
            }
            base.Dispose(disposing);
        }
    }
}
