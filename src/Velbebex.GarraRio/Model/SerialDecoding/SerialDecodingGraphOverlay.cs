/*
 * Paints decoded packets as labelled boxes in stacked bands along the bottom of the scope graph,
 * one band per decoder. Only packets of the shown buffer or of buffer number 0 are painted. Packet
 * times are divided by the buffer's total duration and mapped into the zoomed pixel range. The
 * text from Label is drawn only where it fits inside its box. An empty buffer or a non-positive
 * sample interval draws nothing.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Velbebex.GarraRio.Model.Capture;
using Velbebex.GarraRio.Reactive.SerialDecoding.ErrorColor.Options;

namespace Velbebex.GarraRio.Model.SerialDecoding
{
    /// <summary>
    /// Draws the decoded packets over the trace: one band per decoder along the bottom of the
    /// graph, a box per packet of the shown buffer from its start to its end, labelled with its
    /// fields in the decoder's graph format; packets with the error flag in the error colour.
    /// </summary>
    public sealed class SerialDecodingGraphOverlay
    {
        public const int BandHeight = 16;

        private readonly SerialDecodingModel _model;

        public SerialDecodingGraphOverlay(SerialDecodingModel model)
        {
            _model = model;
        }

        /// <summary>The text a packet shows on the graph, e.g. "0x55" or "0x50 W 0x55".</summary>
        public static string Label(SerialPacket packet, ByteDisplayType format)
        {
            var parts = new List<string>();
            // Fields follow the dictionary's enumeration order. Numeric fields use the given
            // format, except Address, which is always hex. ReadWrite shows its first letter, and
            // other fields, such as boolean flags, are left out.
            foreach (var field in packet.Fields)
            {
                if (field.Value is long value)
                {
                    parts.Add(DecodedTable.Format(value, field.Key == "Address" ? ByteDisplayType.Hex : format));
                }
                else if (field.Key == "ReadWrite" && field.Value is string rw)
                {
                    parts.Add(rw.Substring(0, 1));
                }
            }

            return string.Join(" ", parts);
        }

        public void Draw(Cairo.Context cr, CaptureBuffer buffer, int width, int height, ZoomState zoom)
        {
            if (buffer == null || buffer.SampleCount == 0 || buffer.SampleInterval <= 0) return;
            double duration = buffer.SampleCount * buffer.SampleInterval;
            double x0 = zoom?.OffsetX ?? 0, vw = zoom?.VisibleWidth ?? 1;
            var decoders = _model.Decoders.ToList();
            for (int d = 0; d < decoders.Count; d++)
            {
                var config = decoders[d];
                // Bands stack upward from the bottom, 18 pixels apart: with height 100, decoder 0
                // starts at 82 and decoder 1 at 64; decoders whose band would start above the top
                // are not drawn.
                double top = height - (d + 1) * (BandHeight + 2);
                if (top < 0) break;
                foreach (var packet in config.Table.Packets.Where(p => p.BufferNumber == buffer.Number || p.BufferNumber == 0))
                {
                    // Time over duration gives 0..1, then the zoom maps it to pixels: 2 ms into a
                    // 10 ms buffer, offset 0, visible width 1 and 500 pixels give x 100.
                    double xa = (packet.Start / duration - x0) / vw * width;
                    double xb = (packet.End / duration - x0) / vw * width;
                    if (xb < 0 || xa > width) continue;
                    xa = Math.Max(0, xa);
                    // Boxes entirely off-screen are skipped; the rest are clipped to the graph and
                    // made at least 1 pixel wide.
                    xb = Math.Min(width, Math.Max(xa + 1, xb));

                    if (packet.IsError) cr.SetSourceRGBA(ErrorColorOption.Red, ErrorColorOption.Green, ErrorColorOption.Blue, 0.35);
                    else cr.SetSourceRGBA(0.25, 0.45, 0.85, 0.25);
                    cr.Rectangle(xa, top, xb - xa, BandHeight);
                    // FillPreserve keeps the rectangle path, so the outline is stroked around the
                    // same box in a darker shade.
                    cr.FillPreserve();
                    if (packet.IsError) cr.SetSourceRGB(ErrorColorOption.Red, ErrorColorOption.Green, ErrorColorOption.Blue);
                    else cr.SetSourceRGB(0.15, 0.30, 0.65);
                    cr.LineWidth = 1;
                    cr.Stroke();

                    string text = Label(packet, config.GraphFormat);
                    cr.SetFontSize(10);
                    var extents = cr.TextExtents(text);
                    // The label is centred using the text extents' bearings and shown only when
                    // the box leaves at least 4 pixels to spare.
                    if (extents.Width + 4 <= xb - xa)
                    {
                        cr.MoveTo(xa + (xb - xa - extents.Width) / 2 - extents.XBearing, top + BandHeight / 2.0 - extents.Height / 2 - extents.YBearing);
                        cr.ShowText(text);
                    }
                }
            }
        }
    }
}
