using System;

using Gtk;

using Velbebex.MVVM.GTK;

namespace GarraRioViews
{
    /// <summary>
    /// Label whose text comes from a live localization binding for LocalizationKey; with no key, or
    /// localization off, the text is empty.
    /// </summary>
    internal sealed class LocalizedLabel : Label
    {
        private bool _isLocalized = true;
        private string _localizationKey;
        private IDisposable _localizationBinding;

        /// <summary>
        /// Gets or sets a value indicating whether to localize the label based on its <see cref="LocalizationKey"/>.
        /// </summary>
        public bool IsLocalized
        {
            get => _isLocalized;
            set
            {
                if (_isLocalized == value) return;

                _isLocalized = value;
                UpdateLocalization();
            }
        }

        /// <summary>
        /// Gets or sets the key used for localization.
        /// </summary>
        public string LocalizationKey
        {
            get => _localizationKey;
            set
            {
                if (_localizationKey == value) return;

                _localizationKey = value;
                UpdateLocalization();
            }
        }

        /// <summary>
        /// Updates the localization based on the key and localization settings.
        /// </summary>
        private void UpdateLocalization()
        {
            // A new binding is made on each key or flag change; the Selection setter disposes the
            // previous one first.
            Selection = IsLocalized && _localizationKey != null
                ? this.Localize(_localizationKey, false) // Localize the text
                : null;                                  // Clear selection
        }

        /// <summary>
        /// Sets the disposable binding for localization.
        /// </summary>
        private IDisposable Selection
        {
            set
            {
                // Setting the same binding again would dispose it while it is still in use, so
                // that case is skipped.
                if (ReferenceEquals(value, _localizationBinding)) return;

                _localizationBinding?.Dispose();
                _localizationBinding = value;

                // Clearing the binding also blanks the text, so no stale translation is left
                // showing.
                if (value == null) Text = string.Empty;
            }
        }

        /// <inheritdoc />
        protected override void Dispose(bool disposing)
        {
            // The binding holds onto this label, so it has to be released before the widget goes.
            if (disposing) _localizationBinding?.Dispose();

            base.Dispose(disposing);
        }
    }
}
