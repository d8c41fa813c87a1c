/*
 * Adds two caption-and-value rows, trigger type and status, to a caller's table starting at row,
 * and advances row past them so the next layout attaches below. The captions come from
 * FrameResources, and the two value labels start empty.
 */
using System.Resources;
using Gtk;

namespace Velbebex
{
    internal class LabelLayoutBase : PanelLayoutBase
    {
        private Label m_Label0 = null;
        private Label m_ValueLabel1 = null;
        private Label m_TypeLabel = null;

        /// <summary>
        /// row is both input and output: called with 3, the constructor fills rows 3 and 4 and
        /// leaves row at 5.
        /// </summary>
        public LabelLayoutBase(Gtk.Table table, ref uint row)
            : base()
        {
            m_Label0 = new Label();
            m_ValueLabel1 = new Label();
            ResourceManager resources = new ResourceManager(typeof(FrameResources));

            m_TypeLabel = new Label(resources.GetString("TRIGGER_TYPE"));
            LabelStyler.vy(m_TypeLabel, Constants.cbx(64), Constants.cbx(41));
            Label statusLabel = new Label(resources.GetString("STATUS"));
            LabelStyler.vy(statusLabel, Constants.cbx(64), Constants.cbx(41));

            // Caption in column 0 and value in column 1, each filling its cell with 2 pixels of
            // padding on both axes.
            table.Attach(m_TypeLabel, 0, 1, row, row + 1, Gtk.AttachOptions.Fill, Gtk.AttachOptions.Fill, 2, 2);
            m_Label0.SetAlignment(Constants.ckk(2), Constants.ckk(1));
            table.Attach(m_Label0, 1, 2, row, row + 1, Gtk.AttachOptions.Fill, Gtk.AttachOptions.Fill, 2, 2);

            row += 1;
            table.Attach(statusLabel, 0, 1, row, row + 1, Gtk.AttachOptions.Fill, Gtk.AttachOptions.Fill, 2, 2);
            m_ValueLabel1.SetAlignment(Constants.ckk(2), Constants.ckk(1));
            table.Attach(m_ValueLabel1, 1, 2, row, row + 1, Gtk.AttachOptions.Fill, Gtk.AttachOptions.Fill, 2, 2);

            row += 1;
            // Called after the last GetString, because the caption strings have already been
            // handed to the labels.
            resources.ReleaseAllResources();
        }
    }
}
