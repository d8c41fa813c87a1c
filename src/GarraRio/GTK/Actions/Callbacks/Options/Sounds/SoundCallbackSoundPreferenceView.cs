/*
 * Builds a one-column list of views for the entries of SoundSelectionChoices, each created through
 * the view locator from the entry's runtime type. The list is built once in the constructor, and
 * the view does not watch the collection for later changes.
 */
using System.Reactive.Disposables;
using Gtk;
using Velbebex.MVVM.IoC;
using Velbebex.MVVM.ViewLocation;
using Velbebex.ViewModels.Actions.ActionCallbacks.CallbackItems.Options.Sounds;

namespace GarraRio.GTK.Actions.Callbacks.Options.Sounds
{
    public class SoundCallbackSoundPreferenceView : Grid
    {
        /// <summary>
        /// Static, so the locator is resolved once, when the class is first used, and is shared by
        /// every instance.
        /// </summary>
        private static readonly IViewLocator locator = VelbebexIoC.Default.Resolve<IViewLocator>();
        private readonly SoundCallbackSoundPreferenceViewModel viewModel;

        private readonly CompositeDisposable subscriptions = new CompositeDisposable();

        Grid choices;

        public SoundCallbackSoundPreferenceView(SoundCallbackSoundPreferenceViewModel vm)
        {
            viewModel = vm;
            SetupComponents();
        }

        private void SetupComponents()
        {
			choices = new Grid()
			{
				ColumnHomogeneous=true,
				RowSpacing=5,
				MarginBottom=5,
			};

            // The row equals the index in SoundSelectionChoices, so an entry with no view leaves
            // its row empty instead of shifting later entries up.
            for(int i=0;i<viewModel.SoundSelectionChoices.Count;i++)
            {
                SoundPreferenceItemViewModel preferenceitem = viewModel.SoundSelectionChoices[i];
                if (locator.CreateView(preferenceitem.GetType(), preferenceitem) is Widget widget)
                {
                    subscriptions.Add(widget);
                    choices.Attach(widget, 0, i, 1, 1);
                }
            }
			Attach(choices,0,0,1,1);

			ShowAll();
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                subscriptions.Dispose();
            }
            base.Dispose(disposing);
        }
    }
}
