/*
 * Base for the view models of decoder options. Each one keeps its DecoderOption, calls Invalidate
 * whenever the option raises Changed, and removes that handler on Dispose, so a view model keeps
 * listening until it is disposed. The display name is looked up through the Localizer when one is
 * registered; otherwise it is the raw key SerialDecoding.Option.<Name>. The static Create method
 * picks the subclass from the option's Kind, and the subclasses read and write the option's value
 * directly.
 */
using System;
using Velbebex.GarraRio.Model.SerialDecoding;
using Velbebex.MVVM.Base;
using Velbebex.MVVM.IoC;
using Velbebex.MVVM.Resources;

namespace Velbebex.ViewModels.SerialDecoding.Wizard.Configuration.AdvancedOptions
{
    /// <summary>One decoder option on the wizard's options page, over a <see cref="DecoderOption"/>.</summary>
    public abstract class AdvancedOptionViewModelBase : ViewModelBase
    {
        protected AdvancedOptionViewModelBase(DecoderOption option)
        {
            Option = option;
            // The event holds a reference to this object for as long as the handler stays
            // attached. Dispose detaches it.
            Option.Changed += OnChanged;
        }

        public DecoderOption Option { get; }

        /// <summary>The option's localised name (the view shows it as it is).</summary>
        public string DisplayName => VelbebexIoC.Default.IsRegistered<Localizer>()
            ? VelbebexIoC.Default.Resolve<Localizer>().GetString("SerialDecoding.Option." + Option.Name)
            : "SerialDecoding.Option." + Option.Name;

        /// <summary>
        /// Uses the same name-based pattern as the display name key, so an option named X maps to
        /// SerialDecoding.OptionInfo.X.
        /// </summary>
        public string InfoIconResourceId => "SerialDecoding.OptionInfo." + Option.Name;

        public bool IsInfoIconVisible => false;

        private void OnChanged(object sender, EventArgs e) => Invalidate();

        protected override void Dispose(bool disposing)
        {
            if (disposing) Option.Changed -= OnChanged;
            base.Dispose(disposing);
        }

        /// <summary>The view model for an option's kind.</summary>
        public static AdvancedOptionViewModelBase Create(DecoderOption option)
        {
            // Any kind not listed below gets a placeholder view model instead of throwing an
            // exception.
            switch (option.Kind)
            {
                case DecoderOptionKind.Bool: return new BoolAdvancedOptionViewModel(option);
                case DecoderOptionKind.BaudRate: return new BaudRateAdvancedOptionViewModel(option);
                case DecoderOptionKind.Integer: return new IntegerAdvancedOptionViewModel(option);
                case DecoderOptionKind.Float: return new FloatAdvancedOptionViewModel(option);
                case DecoderOptionKind.IntPresets: return new IntPresetsAdvancedOptionViewModel(option);
                case DecoderOptionKind.Characters: return new CharactersAdvancedOptionViewModel(option);
                case DecoderOptionKind.LongEnum: return new LongEnumAdvancedOptionViewModel(option);
                case DecoderOptionKind.ShortEnum: return new ShortEnumAdvancedOptionViewModel(option);
                default: return new PlaceholderAdvancedOptionViewModel(option);
            }
        }
    }
}
