using System;
using Velbebex.MVVM.IoC;

namespace Velbebex.Services.PopupService
{
    /// <summary>
    /// Opens a popup window with a body built on demand, closes it on a second click, a dismiss,
    /// a close or a pop-in, and tells <see cref="ClosedOrDismissed"/> when it went away.
    /// The toolkit subclass hooks the window's events and disposes the views.
    /// </summary>
    public abstract class PopupWindowManagerBase
    {
        private readonly PopupSettingsBase settings;
        private readonly Func<object> bodyFactory;
        private IPopupService popupService;
        private object body;
        private object popInButton;

        protected PopupWindowManagerBase(PopupSettingsBase settings, Func<object> bodyFactory)
        {
            this.settings = settings ?? throw new ArgumentNullException(nameof(settings));
            this.bodyFactory = bodyFactory ?? throw new ArgumentNullException(nameof(bodyFactory));
        }

        /// <summary>
        /// Called once the popup has gone, by close or by dismiss.
        /// </summary>
        public Action ClosedOrDismissed { get; set; }

        /// <summary>
        /// The open popup window, or null.
        /// </summary>
        public IPopupWindow Window { get; private set; }

        public bool IsOpen => Window != null;

        /// <summary>
        /// Whether the open popup has been popped out into a window of its own, which a dismiss
        /// (focus moving away) no longer closes.
        /// </summary>
        public bool IsPoppedOut { get; private set; }

        public PopupSettingsBase Settings => settings;

        protected IPopupService PopupService => popupService ??= VelbebexIoC.Default.Resolve<IPopupService>();

        protected abstract void HookUpEvents(IPopupWindow popup, bool isParent);

        protected abstract void DisposeEvents(IPopupWindow popup, bool isParent);

        /// <summary>
        /// The button that brings a popped-out popup back in.
        /// </summary>
        protected abstract object PopInButtonFactory();

        protected abstract void DisposePopInButtonView(object view);

        protected abstract void DisposePopupBodyView(object view);

        /// <summary>
        /// Opens the popup, or closes it when it is open.
        /// </summary>
        protected void HandleParentClick()
        {
            if (IsOpen)
            {
                Close();
                return;
            }

            body = bodyFactory();
            if (body == null)
            {
                return;
            }

            Window = PopupService.ShowPopupWindow(body, settings);
            if (Window == null)
            {
                DisposePopupBodyView(body);
                body = null;
                return;
            }

            HookUpEvents(Window, true);
        }

        /// <summary>
        /// A dismiss (e.g. focus moved away) closes the popup, unless it has been popped out.
        /// </summary>
        protected void HandleDismissClick()
        {
            if (!IsPoppedOut)
            {
                Close();
            }
        }

        /// <summary>
        /// Pop-out makes the open popup a window of its own: it stays open until it is closed or
        /// popped back in.
        /// </summary>
        protected void HandlePopOutClick()
        {
            if (IsOpen)
            {
                IsPoppedOut = true;
            }
        }

        protected void HandleCloseClick()
        {
            Close();
        }

        /// <summary>
        /// Pop-in puts the popup back: the popped-out window closes.
        /// </summary>
        protected void HandlePopInClick()
        {
            Close();
        }

        /// <summary>
        /// The pop-in button, made on first use.
        /// </summary>
        protected object PopInButton => popInButton ??= PopInButtonFactory();

        private void Close()
        {
            IPopupWindow window = Window;
            if (window == null)
            {
                return;
            }

            Window = null;
            IsPoppedOut = false;
            DisposeEvents(window, true);
            PopupService.PopDown(window);
            if (popInButton != null)
            {
                DisposePopInButtonView(popInButton);
                popInButton = null;
            }

            if (body != null)
            {
                DisposePopupBodyView(body);
                body = null;
            }

            ClosedOrDismissed?.Invoke();
        }
    }
}
