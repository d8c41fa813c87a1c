/*
 * Base for widgets that register with a ZOrderControlManager under a priority and a new Guid, then
 * ask it to raise them by Id.
 */
using System;
using Gtk;
using GarraRioViews;

namespace GarraRio.GTK.Controls;

public abstract class ZOrderControl : EventBox
{
    private readonly ZOrderControlManager? _manager;
    private readonly int _priority = -1;
    private readonly Guid _id = Guid.NewGuid();
    

    protected ZOrderControl(ZOrderControlManager manager, int priority)
    {
        // With no manager: unregistered, Priority -1, Available false, Raise a no-op.
        if(manager == null)
            return;
        
        _manager = manager;
        _priority = priority;

        manager.AddControl(this);
    }

    public bool Available => _manager != null;

    public int Priority => _priority;

    public Guid Id => _id;

    protected void Raise()
    {
        _manager?.RaiseControl(this.Id);
    }
}
