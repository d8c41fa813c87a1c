/*
 * An EventBox whose preferred width, height or both are pinned to its own size request instead of
 * its child's, chosen per axis by flags fixed at construction. While the pinned request is unset
 * (negative), that axis reports a size of 0. Axes that are not pinned defer to EventBox.
 */
using System;
using Gtk;

namespace GarraRio.GTK.Controls
{
    public class FixedBox : EventBox
    {
        public FixedBox(bool keepWidth, bool keepHeight)
        {
            KeepWidth = keepWidth;
            KeepHeight = keepHeight;
        }

        /// <summary>
        /// This constructor leaves both flags false, so the instance sizes like a plain EventBox.
        /// </summary>
        private FixedBox(IntPtr raw)
            : base(raw)
        { }

        readonly bool KeepWidth;
        readonly bool KeepHeight;

        /// <summary>
        /// With KeepWidth set and WidthRequest 120, both the minimum and natural widths are 120
        /// whatever the child asks for.
        /// </summary>
        protected override void OnGetPreferredWidth(out Int32 minimum_width, out Int32 natural_width)
        {
            if (KeepWidth) {
                if (WidthRequest < 0) {
                    minimum_width = 0;
                    natural_width = 0;
                    return;
                    // When width request is called later, OnGetPreferredWidth will be called again with the correct widthrequest
                }
                minimum_width = base.WidthRequest;
                natural_width = base.WidthRequest;
            }
            else {
                base.OnGetPreferredWidth(out minimum_width, out natural_width);
            }
        }

        /// <summary>
        /// When the width is pinned, the given height has no effect.
        /// </summary>
        protected override void OnGetPreferredWidthForHeight(int height, out int minimum_width, out int natural_width)
        {
            if (KeepWidth) {
                OnGetPreferredWidth(out minimum_width, out natural_width);
            }
            else {
                base.OnGetPreferredWidthForHeight(height, out minimum_width, out natural_width);
            }
        }

        protected override void OnGetPreferredHeight(out int minimum_height, out int natural_height)
        {
            if (KeepHeight) {
                if (HeightRequest < 0) {
                    minimum_height = 0;
                    natural_height = 0;
                    return;
                    // When height request is called later, OnGetPreferredHeight will be called again with the correct heightrequest
                }

                minimum_height = base.HeightRequest;
                natural_height = base.HeightRequest;
            }
            else {
                base.OnGetPreferredHeight(out minimum_height, out natural_height);
            }
        }

        /// <summary>
        /// When the height is pinned, the given width has no effect.
        /// </summary>
        protected override void OnGetPreferredHeightForWidth(int width, out int minimum_height, out int natural_height)
        {
            if (KeepHeight) {
                OnGetPreferredHeight(out minimum_height, out natural_height);
            }
            else {
                base.OnGetPreferredHeightForWidth(width, out minimum_height, out natural_height);
            }
        }
    }
}
