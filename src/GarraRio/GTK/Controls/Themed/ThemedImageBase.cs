using Gdk;
using System;
using Color = Velbebex.Common.Types.Drawing.Color;
using Velbebex.Services.Themes;
namespace GarraRio.GTK.Controls.Themed
{
    /// <summary>
    /// Base for images recoloured from a mask resource by state and inversion; subclasses supply
    /// the pixbuf through GetImage and this class scales it to the requested size.
    /// </summary>
    public abstract class ThemedImageBase : Gtk.Image
    {
        private string _maskResourceId;
        private bool _isInverted;
        private ThemedIconState _currentState;
        private Color? _predeterminedColor;
        private int _width;
        private int _height;
        /// <summary>
        /// Kept so Dispose can unregister the same OnCacheChanged delegate that the constructor
        /// registered.
        /// </summary>
        private Action<Action> callbackRemover;
        /// <summary>
        /// Returns the GDK Pixbuf for the given <paramref name="resourceId"/> and <paramref name="state"/>.
        /// </summary>
        /// <param name="resourceId">The mask resource identifier.</param>
        /// <param name="state">The state.</param>
        protected abstract Pixbuf GetImage(string resourceId, ThemedIconState state);
        protected ThemedImageBase(Action<Action> callbackRegistrar, Action<Action> callbackRemover, string maskResourceId, bool isInverted, int width, int height)
        {
            _maskResourceId = maskResourceId ?? throw new ArgumentNullException(nameof(maskResourceId));
            _isInverted = isInverted;
            _currentState = ThemedIconState.Normal;
            // Calls the overriding SetSizeRequest, which stores the size and renders the first
            // icon; _width and _height start at 0, so a 0 by 0 request skips that first render.
            SetSizeRequest(width, height);
            // Either callback may be null, in which case the image is not refreshed on cache
            // changes and nothing is removed on dispose.
            callbackRegistrar?.Invoke(OnCacheChanged);

            this.callbackRemover = callbackRemover;
        }
        public ThemedIconState CurrentState
        {
            get
            {
                return _currentState;
            }
            set
            {
                // The Inverted flag is stripped here so that only IsInverted controls inversion;
                // UpdateIcon adds it back when rendering.
                _currentState = value & ~ThemedIconState.Inverted;
                UpdateIcon();
            }
        }
        public string MaskResourceId
        {
            get
            {
                return _maskResourceId;
            }
            set
            {
                _maskResourceId = value;
                UpdateIcon();
            }
        }
        public new void SetSizeRequest(int width, int height)
        {
            // Skipping an unchanged size avoids rescaling and reloading the pixbuf when a size is
            // requested again.
            if (_width == width && _height == height) return;

            _width = width;
            _height = height;
            base.SetSizeRequest(width, height);
            UpdateIcon();
        }

        public bool IsInverted
        {
            get
            {
                return _isInverted;
            }
            set
            {
                _isInverted = value;
                UpdateIcon();
            }
        }

        public new int WidthRequest
        {
            get
            {
                return base.WidthRequest;
            }
            set
            {
                if (_width == value) return;

                _width = value;
                base.WidthRequest = value;
                UpdateIcon();
            }
        }

        public new int HeightRequest
        {
            get
            {
                return base.HeightRequest;
            }
            set
            {
                if (_height == value) return;

                _height = value;
                base.HeightRequest = value;
                UpdateIcon();
            }
        }

        public Color? PredeterminedColor
        {
            get
            {
                return _predeterminedColor;
            }
            set
            {
                _predeterminedColor = value;
                UpdateIcon();
            }
        }

        /// <summary>
        /// Sets both values before one UpdateIcon, so the image renders once instead of twice.
        /// </summary>
        public void UpdateMaskResourceIdAndPredeterminedColor(string maskResourceId, Color? predeterminedColor)
        {
            _maskResourceId = maskResourceId;
            _predeterminedColor = predeterminedColor;
            UpdateIcon();
        }

        /// <summary>
        /// Updates the image displayed by this widget with the image defined by the values of <see cref="CurrentState"/> and <see cref="MaskResourceId"/>.
        /// </summary>
        protected virtual void UpdateIcon()
        {
            // Example: with IsInverted true and CurrentState Pressed, GetImage receives Pressed |
            // Inverted.
            var state = IsInverted ? CurrentState | ThemedIconState.Inverted : CurrentState;
            var pixbuf = GetImage(_maskResourceId, state);
            var newSize = NewSize(pixbuf);
            if (newSize.HasValue)
            {
                // The old pixbuf is read before assignment and disposed after the new one is in
                // place, so the widget never shows a disposed pixbuf.
                var oldPixbuf = Pixbuf;
                Pixbuf = pixbuf.ScaleSimple(newSize.Value.Width, newSize.Value.Height, InterpType.Bilinear);
                oldPixbuf?.Dispose();
            }
            else
            {
                // The branch is reached for a null pixbuf (missing icon) or one with a zero or
                // negative dimension; the source pixbuf is only disposed here, while in the scaling
                // branch it is left undisposed.
                pixbuf?.Dispose();
            }
        }

        private Size? NewSize(Pixbuf pixbuf)
        {
            if (pixbuf == null) return null;
            return FitImageSizeToNewSizeMaintainingAspectRatio(new Size(pixbuf.Width, pixbuf.Height), _width, _height);
        }
        /// <summary>
        /// Returns the image size required to fit the original image within the maximum given width and/or height while maintaining the aspect ration of the original image.
        /// <para>The image is stretched (along the orientation that allows fitting of both dimensions within the maximum width and height given) to fit the new dimensions within the specified maximum(s) and keep the aspect ration of the original image.</para>
        /// <para>If both <paramref name="maximumWidth"/> and <paramref name="maximumHeight"/> are not -1 then the resulting width will <u>always</u> be less than or equal to <paramref name="maximumWidth"/> and the resulting height will <u>always</u> be less than or equal to <paramref name="maximumHeight"/>.</para>
        /// <para>If both <paramref name="maximumWidth"/> and <paramref name="maximumHeight"/> are -1 then the <paramref name="originalImageSize"/> is returned.</para>
        /// </summary>
        public static Size? FitImageSizeToNewSizeMaintainingAspectRatio(Size originalImageSize, int maximumWidth = -1, int maximumHeight = -1)
        {
            var useMaximumWidth = maximumWidth != -1;
            var useMaximumHeight = maximumHeight != -1;
            var useDefaultWidth = !useMaximumWidth;
            var useDefaultHeight = !useMaximumHeight;
            // A zero or negative dimension would make the aspect ratios divide by zero, so no size
            // is returned.
            if (originalImageSize.Width <= 0 || originalImageSize.Height <= 0) return null;
            if (useDefaultWidth && useDefaultHeight) return originalImageSize;
            var heightAspectRatio = (double)originalImageSize.Height / originalImageSize.Width;
            var widthAspectRatio = (double)originalImageSize.Width / originalImageSize.Height;
            // Example: a 200x100 image with only a maximum height of 50 gives 100x50.
            if (useDefaultWidth) return new Size((int)Math.Round(maximumHeight * widthAspectRatio),maximumHeight);
            if (useDefaultHeight) return new Size(maximumWidth, (int)Math.Round(maximumWidth * heightAspectRatio));
            var maximumWidthAsDouble = (double)maximumWidth;
            double newHeight = maximumWidthAsDouble * heightAspectRatio;
            // If fitting the width makes the image too tall, height becomes the limit and width is
            // derived from it. Example: 100x200 into 50x50 first gives height 100, then 25x50.
            if (newHeight > maximumHeight)
            {
                newHeight = maximumHeight;
                maximumWidthAsDouble = newHeight * widthAspectRatio;
            }
            var roundedWidth = Math.Round(maximumWidthAsDouble);
            var roundedHeight = Math.Round(newHeight);
            // Rounding may push a value one pixel past its maximum, so floor is used in that case
            // to keep the result within the limits.
            newHeight = roundedHeight > maximumHeight ? Math.Floor(newHeight) : roundedHeight;
            maximumWidthAsDouble = roundedWidth > maximumWidth ? Math.Floor(maximumWidthAsDouble) : roundedWidth;
            return new Size((int)maximumWidthAsDouble, (int)newHeight);
        }

        /// <summary>
        /// Updates this control via <see cref="UpdateIcon"/> when the resource cache changes.
        /// </summary>
        protected void OnCacheChanged()
        {
            UpdateIcon();
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                // Unregisters from the cache so a disposed widget is not called back; the field is
                // cleared so a second Dispose does nothing.
                callbackRemover?.Invoke(OnCacheChanged);
                callbackRemover = null;
            }

            base.Dispose(disposing);
        }
    }
}
