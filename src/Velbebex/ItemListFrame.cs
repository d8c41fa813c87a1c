/*
 * Shows a vertical list of "description: text" labels inside a frame, keyed by the description
 * prefix. SetItem rewrites the matching label or appends a new one, RemoveItem detaches and
 * destroys the first match, and BorderColour recolours only the first label. Every child of the
 * VBox is cast to Label, so only SetItem may add children to it.
 */
using System;
using Gtk;
using System.Drawing;

namespace Velbebex
{
    internal class ItemListFrame : Frame, IItemFrame, IVisible, IDisposable
    {
        private VBox mContainer;
        /// <summary>
        /// Last colour assigned through BorderColour; it is compared on each set, so assigning the
        /// same value again does nothing.
        /// </summary>
        private Color mBorderColour;

        public ItemListFrame() : base()
        {
            mContainer = new VBox();
            this.Add(mContainer);
        }

        public Color BorderColour
        {
            set
            {
                if (mBorderColour != value)
                {
                    // With no labels yet the colour is only stored, and a later assignment of the
                    // same colour is then skipped by the comparison above.
                    if (mContainer.Children.Length != 0)
                    {
                        // Only the first label's foreground changes, and the R, G and B components
                        // are passed through unchanged, e.g. Color.Red gives (255, 0, 0).
                        mContainer.Children[0].ModifyFg(StateType.Normal, new Gdk.Color(value.R, value.G, value.B));
                    }

                    mBorderColour = value;
                }
            }
        }

        public void SetItem(string desc, string txt)
        {
            string combined = desc + ": " + txt;

            Widget[] children = mContainer.Children;

            for (int i = 0; i < children.Length; i++)
            {
                // Matching is by the ordinal prefix "desc: ", so SetItem("Port", "3") finds the
                // label "Port: 1" and rewrites it to "Port: 3".
                if (((Label)children[i]).Text.StartsWith(desc + ": ", StringComparison.Ordinal))
                {
                    Label label = (Label)children[i];

                    // The text is assigned only when it differs from what is already shown.
                    if (label.Text != combined)
                    {
                        label.Text = combined;
                    }

                    return;
                }
            }

            // Packed without expand or fill, so each new label keeps its natural height below the
            // existing ones; ShowAll is needed because a newly created label starts hidden.
            mContainer.PackStart(new Label(combined), false, false, 0);

            ShowAll();
        }

        public void RemoveItem(string desc)
        {
            // Children is read once into an array before the loop; the break stops after the first
            // match, and a description with no match leaves the list unchanged.
            Widget[] children = mContainer.Children;

            for (int i = 0; i < children.Length; i++)
            {
                Label label = (Label)children[i];

                if (label.Text.StartsWith(desc + ": ", StringComparison.Ordinal))
                {
                    mContainer.Remove(label);

                    label.Destroy();

                    break;
                }
            }
        }

        /// <summary>
        /// Explicit interface implementation that forwards both get and set to the widget's own
        /// Visible.
        /// </summary>
        bool IVisible.Visible
        {
            get
            {
                return base.Visible;
            }
            set
            {
                base.Visible = value;
            }
        }
    }
}
