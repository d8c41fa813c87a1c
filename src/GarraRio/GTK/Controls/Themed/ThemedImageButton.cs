/*
 * Button that shows a themed image in its content grid, with an empty horizontal box in the same
 * grid cell for other content. Each mask resource id gets at most one ThemedImage, cached in
 * Images and stacked in cell (0,0). ReplaceImage hides every other cached image and shows or
 * creates the one asked for, and ThemedImage points at the one shown. OnStateChanged turns the GTK
 * button state into a ThemedIconState on that image, so the icon follows pressing, hovering and
 * insensitivity.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Gtk;
using GarraRio.GTK.Controls.Themed;
using Velbebex.Services.Extensions;
using Velbebex.Services.Themes;
using Color = Velbebex.Common.Types.Drawing.Color;
namespace GarraRio.GTK.Controls.Themed
{
    public class ThemedImageButton : ThemedGridButton
    {
        private readonly bool _isInverted;
        /// <summary>
        /// Keyed by mask resource id and never pruned, so switching back to an id reuses its
        /// widget.
        /// </summary>
        protected readonly Dictionary<string, ThemedImage> Images;
        private ThemedImage _themedImage;
        private readonly Box _foregroundContainer;
        public ThemedImageButton(string maskResourceId, bool isInverted, int width, int height, Align gridVerticalAlign = Align.Center, Align gridHorizontalAlign = Align.Center, ThemeArgs? imagePredeterminedColor = null) : base(isInverted, gridVerticalAlign, gridHorizontalAlign)
        {
            Images = new Dictionary<string, ThemedImage>();
            _isInverted = isInverted;
            // NoShowAll keeps ShowAll, here or on a parent, from changing this image's visibility,
            // which ReplaceImage controls.
            ThemedImage = new ThemedImage(maskResourceId, isInverted, width, height) { Visible = true, NoShowAll = true };
            _foregroundContainer = new Box(Orientation.Horizontal, 0);
            // The box and the image share cell (0,0), so they overlap rather than sit side by
            // side.
            ContentGrid.Attach(ForegroundContainer, 0, 0, 1, 1);
            ContentGrid.Attach(ThemedImage, 0, 0, 1, 1);
            Images.Add(maskResourceId, ThemedImage);
            Disposable.Add(ThemedImage);
            if (imagePredeterminedColor.HasValue)
            {
                this.ThemedImage.PredeterminedColor = imagePredeterminedColor.Value.ToResourcedHTMLColour();
                // Re-runs the conversion on each ThemeChanged notification; the subscription is
                // released with Disposable.
                Disposable.Add(Theme.Instance.ThemeChanged.Subscribe(_ => this.ThemedImage.PredeterminedColor = imagePredeterminedColor.Value.ToResourcedHTMLColour()));
            }
            ShowAll();
        }

        protected override void OnStateChanged(StateType previousState)
        {
            if (Disposable.IsDisposed) return;
            switch (this.State)
            {
                case Gtk.StateType.Normal:
                    // Normal maps to Active while IsSelected is true; GTK states not listed here
                    // leave the image state unchanged.
                    ThemedImage.CurrentState = IsSelected ? ThemedIconState.Active : ThemedIconState.Normal;
                    break;
                case Gtk.StateType.Active:
                    ThemedImage.CurrentState = ThemedIconState.Pressed;
                    break;
                case Gtk.StateType.Prelight:
                    ThemedImage.CurrentState = ThemedIconState.Highlighted;
                    break;
                case Gtk.StateType.Insensitive:
                    ThemedImage.CurrentState = ThemedIconState.Unavailable;
                    break;
            }

            base.OnStateChanged(previousState);
        }

        /// <summary>
        /// Gets the subordinate <see cref="ThemedImage"/> widget to which this structure delegates some tasks on updating object colors and responding to theme changes.
        /// </summary>
        protected ThemedImage ThemedImage
        {
            get { return _themedImage; }
            private set { _themedImage = value; }
        }

        /// <summary>
        /// Gets the layout container placed in the content grid alongside the themed image.
        /// </summary>
        public Box ForegroundContainer
        {
            get { return _foregroundContainer; }
        }

        public void ReplaceImage(string maskResourceId)
        {
            // Hides every other cached image first so only one in the shared cell stays visible; a
            // null id is rejected by ContainsKey with ArgumentNullException.
            foreach (var otherKey in Images.Keys.Where(a => !a.Equals(maskResourceId))) Images[otherKey].Visible = false;
            if (Images.ContainsKey(maskResourceId))
            {
                Images[maskResourceId].Visible = true;
                this.ThemedImage = Images[maskResourceId];
            }
            else
            {
                // The new image inherits the size requests of the one it replaces.
                var width = this.ThemedImage.WidthRequest;
                var height = this.ThemedImage.HeightRequest;
                this.ThemedImage = new ThemedImage(maskResourceId, _isInverted, width, height) { Visible = true, NoShowAll = true };
                ContentGrid.Attach(this.ThemedImage, 0, 0, 1, 1);
                Images.Add(maskResourceId, this.ThemedImage);
                Disposable.Add(this.ThemedImage);
            }

            // Gives the shown image the state that matches the button's current state; a new one
            // would otherwise start as Normal, and one shown again keep the state it was hidden with.
            OnStateChanged(State);
            ThemedImage.QueueDraw();
        }
    }
}
