/*
 * A mutable IPopupSettings that callers fill in property by property. The copy constructor takes
 * every value from another settings object. The copy gets its own Positions list, but the position
 * objects in it and PointerTip are the same references as in the source. New instances start with
 * an empty positions list, empty title and confirmation key, a title bar, closing allowed and
 * closing popping down, and every other option off.
 */
using System.Collections.Generic;
using System.Linq;

namespace Velbebex.Services.PopupService
{
    /// <summary>
    /// Settable popup settings. A new instance has a title bar, can close and closing pops the
    /// popup down.
    /// </summary>
    public abstract class PopupSettingsBase : IPopupSettings
    {
        protected PopupSettingsBase()
        {
        }

        /// <summary>
        /// Copies every setting of <paramref name="settings"/>; the positions list is copied too.
        /// </summary>
        protected PopupSettingsBase(IPopupSettings settings)
        {
            // Property initializers have already run at this point, so a null source leaves an
            // instance with the defaults.
            if (settings == null)
            {
                return;
            }

            // ToList gives a new list holding the same items, and a null source list becomes an
            // empty one, so Positions is never null after a copy.
            Positions = settings.Positions?.ToList() ?? new List<IPopupPosition>();
            UseParentWidth = settings.UseParentWidth;
            HasPointer = settings.HasPointer;
            PointerTip = settings.PointerTip;
            HasTitleBar = settings.HasTitleBar;
            CanPopOut = settings.CanPopOut;
            Title = settings.Title;
            TitleIsResourceId = settings.TitleIsResourceId;
            CanClose = settings.CanClose;
            ClosePopsDown = settings.ClosePopsDown;
            CanSelect = settings.CanSelect;
            CanGrab = settings.CanGrab;
            CanLock = settings.CanLock;
            CanMinimize = settings.CanMinimize;
            AreYouSure = settings.AreYouSure;
            AreYouSureResourceId = settings.AreYouSureResourceId;
            AreYouSureDisplayAgain = settings.AreYouSureDisplayAgain;
            PopupIdentifiers = settings.PopupIdentifiers;
            KeepWindowRightAligned = settings.KeepWindowRightAligned;
        }

        public IList<IPopupPosition> Positions { get; set; } = new List<IPopupPosition>();

        public bool UseParentWidth { get; set; }

        public bool HasPointer { get; set; }

        public IPopupPosition PointerTip { get; set; }

        /// <summary>
        /// HasTitleBar, CanClose and ClosePopsDown default to true; the copy constructor overwrites
        /// them with the source's values.
        /// </summary>
        public bool HasTitleBar { get; set; } = true;

        public bool CanPopOut { get; set; }

        /// <summary>
        /// Title and AreYouSureResourceId start as empty strings, not null.
        /// </summary>
        public string Title { get; set; } = string.Empty;

        public bool TitleIsResourceId { get; set; }

        public bool CanClose { get; set; } = true;

        public bool ClosePopsDown { get; set; } = true;

        public bool CanSelect { get; set; }

        public bool CanGrab { get; set; }

        public bool CanLock { get; set; }

        public bool CanMinimize { get; set; }

        public bool AreYouSure { get; set; }

        public string AreYouSureResourceId { get; set; } = string.Empty;

        public bool AreYouSureDisplayAgain { get; set; }

        /// <summary>
        /// PopupIdentifiers defaults to None, the enum's zero value.
        /// </summary>
        public PopupIdentifiers PopupIdentifiers { get; set; }

        public bool KeepWindowRightAligned { get; set; }
    }
}
