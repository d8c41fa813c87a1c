using System.Collections.Generic;
using Gdk;
using Gtk;
using Window = Gtk.Window;
using Velbebex.Common.Types.Keyboard;
using Velbebex.Common.Types.Mouse;
using GarraRio.GTK.Controls;

namespace GarraRio.GTK.Helpers
{
    public static class GtkHelpers
    {
        /// <summary>
        /// Determine the cell co-ordinates of the next child in a GtkGrid.
        /// </summary>
        /// <param name="currentChildrenCount">The desired, one-based child count</param>
        /// <param name="widthInChildren">The number of children in a grid row</param>
        /// <returns>A <see cref="GarraRio.GTK.Controls.GridCoordintate"/></returns>
        public static GridCoordintate GetNextChildCoordinate(int currentChildrenCount, int widthInChildren)
        {
            // Worked example with a width of 3 and a count of 4: col is 0 and row is 1, so the
            // result is column 1, row 1.
            var col = (currentChildrenCount - 1) % widthInChildren;
            // Integer division: the row counts completed rows, so it is not taken from the
            // zero-based column index.
            var row = currentChildrenCount / widthInChildren;

            var newCol = col + 1;
            var newRow = row;
            // A count that ends a row wraps the column back to 0. The row is not advanced here;
            // the count/width division already moved it.
            if (newCol >= widthInChildren)
            {
                // start a new row
                newCol = 0;
            }
            return new GridCoordintate(newCol, newRow);
        }

        /// <summary>
        /// Wraps the widget in a Layout of fixed width. A height of -1 leaves the height request
        /// unset.
        /// </summary>
        public static Layout AddToLayout(this Widget innerWidget, int widthRequest, bool rightAlign = false, int heightRequest = -1)
        {
            var result = new Layout(null, null) { WidthRequest = widthRequest };
            if (heightRequest != -1)
                result.HeightRequest = heightRequest;

            // Right alignment only works with Hexpand, so the Layout takes the spare width and
            // sits at its end.
            if (rightAlign)
            {
                result.Hexpand = true;
                result.Halign = Align.End;
            }
            else
            {
                result.Halign = Align.Fill;
            }

            result.Add(innerWidget);
            return result;
        }

        /// <summary>
        /// A height of 0 means no height request. When a list is passed, each new box is recorded
        /// so the caller can resize the cells later.
        /// </summary>
        public static Widget GenerateGridCellBox(Widget child, int widthRequest = 64, int heightRequest = 0, List<VBox> gridCellBoxes = null)
        {
            var box = new VBox {WidthRequest = widthRequest };
            if (heightRequest != 0)
            {
                box.HeightRequest = heightRequest;
            }
            box.PackStart(child, true, true, 0);
            gridCellBoxes?.Add(box);
            return box;
        }
        
        /// <summary>
        /// The label packs at its natural width inside the hbox, and the fixed-width FixedBox clips
        /// anything past maxWidth on the right. Without maxWidth the caller sets the returned
        /// widget's WidthRequest later (e.g. on allocation).
        /// </summary>
        public static Widget CreateClipRightLabel(this Widget label, int maxWidth = -1)
        {
            label.Halign = Align.Start;
            label.Hexpand = true;
            
            var hbox = new HBox(false, 0){Halign = Align.Center, Hexpand = true};
            hbox.PackStart(label, false, false, 0);
    
            // fixed width container with fixed width label
            // putting it all side by side in a container with clip set true for far right clipping
            var result = new FixedBox(true, false) { Halign = Align.Center, WidthRequest = maxWidth };
            result.Add(hbox);
   
            return result;
        }

        /// <summary>
        /// GDK numbers the buttons 1 to 3; any other button, such as extra side buttons, maps to
        /// None.
        /// </summary>
        public static Velbebex.Common.Types.Mouse.MouseButtons WhichButtonPressed(this EventButton e)
        {
            switch (e.Button)
            {
                case 1: //LEFT
                    return Velbebex.Common.Types.Mouse.MouseButtons.Left;

                case 2: //MIDDLE
                    return Velbebex.Common.Types.Mouse.MouseButtons.Middle;

                case 3: //RIGHT
                    return Velbebex.Common.Types.Mouse.MouseButtons.Right;

                default:
                    return Velbebex.Common.Types.Mouse.MouseButtons.None;
            }
        }

        public static void RemoveChildren(Container container)
        {
            // Always removes index 0, because the Children array is refetched after every removal
            // and so never indexes a stale array.
            while (container.Children.Length > 0)
            {
                Widget child = container.Children[0];
                // Nested containers are emptied depth first, before their parent is detached.
                if (child is Container childContainer)
                {
                    RemoveChildren(childContainer);
                }
                container.Remove(child);
            }
        }
    }
}
