/*
 * Supplies the generic TableBackendStore base with a factory that builds a TableBackend for each
 * given id.
 */
using System;
using Gdk;
using GLib;
using Gtk;
using Velbebex.Interfaces.Table;
using Type = System.Type;

namespace GarraRio.GTK.Controls.Table;

public class TableBackendStore : TableBackendStore<TableBackend>
{
    protected override TableBackend CreateTableBackend(Guid id)
    {
        return new TableBackend(id);
    }
}
