/*
 * Keeps ZOrderControls in a list sorted by descending Priority. A control that is added or raised
 * goes ahead of the others with the same priority. Adding or removing a control raises Reordered
 * with a fresh copy of the list, and RaiseControl raises it only when the order actually changed.
 * The event accessors swap the delegate with a compare-exchange loop, so concurrent subscriptions
 * don't overwrite one another.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;

namespace GarraRio.GTK.Controls
{
	public class ZOrderControlManager
	{
		private readonly List<ZOrderControl> controlsList = new();
		private Action<ZOrderControl[]>      reordered;

		/// <summary>
		/// Returns a new array on each call, so later changes to the list don't alter arrays
		/// already handed to handlers.
		/// </summary>
		public ZOrderControl[] Controls => controlsList.ToArray();

		/// <summary>
		/// A control already in the list is ignored, and no event is raised.
		/// </summary>
		public void AddControl(ZOrderControl control)
		{
			if (controlsList.Contains(control))
			{
				return;
			}

			addbefore(control);

			reordered?.Invoke(Controls);
		}

		/// <summary>
		/// A control not in the list still triggers Reordered, because the result of Remove is not
		/// checked.
		/// </summary>
		public void RemoveControl(ZOrderControl control)
		{
			if (control == null)
			{
				return;
			}

			controlsList.Remove(control);

			reordered?.Invoke(Controls);
		}

		/// <summary>
		/// Example: with priorities [5, 3a, 3b], adding a control of priority 3 finds 5 at index 0
		/// and inserts at index 1, giving [5, 3new, 3a, 3b].
		/// </summary>
		private void addbefore(ZOrderControl before)
		{
			// A control goes in after the last control whose Priority is higher than its own.
			// If there is none, IndexOf returns -1 and it goes in at index 0.
			var onebelow = controlsList.LastOrDefault(control => control.Priority > before.Priority);
			var index    = controlsList.IndexOf(onebelow);

			controlsList.Insert(index + 1, before);
		}

		/// <summary>
		/// Example: in [5, 3a, 3b], raising 3b gives [5, 3b, 3a] and raises the event, while
		/// raising 3a leaves the order unchanged and raises nothing.
		/// </summary>
		public void RaiseControl(Guid id)
		{
			var control = controlsList.FirstOrDefault(a => a.Id == id);
			if (control == null)
			{
				return;
			}

			var previousOrder = Controls;
			controlsList.Remove(control);
			addbefore(control);

			if (!previousOrder.SequenceEqual(Controls))
			{
				reordered?.Invoke(Controls);
			}
		}

		/// <summary>
		/// Each accessor retries until the delegate it read is still the current one at the moment
		/// of the swap, so a handler added or removed by another thread is kept.
		/// </summary>
		public event Action<ZOrderControl[]> Reordered
		{
			add
			{
				var comparandReorder = reordered;
				Action<ZOrderControl[]> startingReorder;
				do
				{
					startingReorder = comparandReorder;
					var        newReorderDelegate = (Action<ZOrderControl[]>)Delegate.Combine(startingReorder, value);
					comparandReorder = Interlocked.CompareExchange(ref reordered, newReorderDelegate, startingReorder);
				} while (comparandReorder != startingReorder);
			}
			remove
			{
				var comparandReorder = reordered;
				Action<ZOrderControl[]> startingReorder;
				do
				{
					startingReorder = comparandReorder;
					var        newReorderDelegate = (Action<ZOrderControl[]>)Delegate.Remove(startingReorder, value);
					comparandReorder = Interlocked.CompareExchange(ref reordered, newReorderDelegate, startingReorder);
				} while (comparandReorder != startingReorder);
			}
		}
	}
}
