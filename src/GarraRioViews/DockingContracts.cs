/*
 * Internal docking contracts: a dockable item has a Guid member id and can register its dock, and
 * its disposable body view reports its allocated size and raises an event when shown.
 */
using System;
using System.Collections.Generic;

namespace GarraRioViews
{
	internal interface IBodyView : IDisposable
	{
		event Action BodyShown;

		int AllocatedHeight { get; }

		int AllocatedWidth { get; }
	}

	/// <summary>
	/// Generic over the GTK container type, so each host is typed to the exact container it holds.
	/// </summary>
	internal interface IContainerHost<TContainer> where TContainer : Gtk.Container
	{
		TContainer HostContainer { get; set; }

		void BringWidgetsIntoSight(IEnumerable<Gtk.Widget> widgets, Gtk.Container container);
	}

	internal interface IDockableItem
	{
		IBodyView BodyView { get; }

		Guid MemberId { get; }

		void RegisterDock();
	}
}
