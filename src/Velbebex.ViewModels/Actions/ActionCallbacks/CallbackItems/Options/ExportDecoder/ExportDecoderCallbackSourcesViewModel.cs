/*
 * Shows one toggle per available decoder and writes the toggled names into the export callback's
 * Sources list. The decoder names are read once, when the view model is built, by invoking the
 * model's AvailableDecoders delegate. Each toggle item gets two closures: one that checks whether
 * its name is in Sources, and one that toggles it. After a toggle, every item is invalidated so
 * all toggles show the list as it now is.
 */
using System;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Linq;
using System.Windows.Input;
using Velbebex.GarraRio.Model.Actions;
using Velbebex.MVVM.Base;
using Velbebex.MVVM.Commands;
using Velbebex.Common.Types.Collections;
using Velbebex.ViewModels.Base;
using Velbebex.ViewModels.Masks;

namespace Velbebex.ViewModels.Actions.ActionCallbacks.CallbackItems.Options.ExportDecoder
{
    /// <summary>
    /// The decoders whose data the export callback writes: one toggle button per decoder.
    /// </summary>
    public class ExportDecoderCallbackSourcesViewModel : ViewModelBase
    {
        private readonly ExportDecoderCallback _callback;
        private readonly SynchronizedCollection<SynchronizedChoiceItemViewModelBase> _sources = new SynchronizedCollection<SynchronizedChoiceItemViewModelBase>();

        public ExportDecoderCallbackSourcesViewModel(ExportDecoderCallback callback, ActionsModel model)
        {
            _callback = callback ?? throw new ArgumentNullException(nameof(callback));
            // A null model, a null delegate, or a null result all leave the list empty, and
            // decoders added later are not picked up.
            foreach (string name in model?.AvailableDecoders?.Invoke() ?? Enumerable.Empty<string>())
            {
                _sources.Add(new MaskChannelItemViewModel(name, () => _callback.Sources.Contains(name), () => Toggle(name)));
            }
        }

        public ISynchronizedCollection<SynchronizedChoiceItemViewModelBase> Sources => _sources;

        /// <summary>
        /// Remove returns false when the name is missing, and only then is it added; with Sources
        /// {"A"}, toggling "A" leaves {} and toggling "B" gives {"A","B"}.
        /// </summary>
        private void Toggle(string name)
        {
            if (!_callback.Sources.Remove(name))
            {
                _callback.Sources.Add(name);
            }
            // A snapshot is iterated, so the collection can't change under the loop while items
            // refresh.
            foreach (SynchronizedChoiceItemViewModelBase item in _sources.ToList())
            {
                item.Invalidate();
            }
        }
    }
}
