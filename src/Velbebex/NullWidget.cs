/*
 * Placeholder widget that does nothing: it always reports visible, ignores the setter and has
 * nothing to dispose.
 */
using System;
using Velbebex.Common.Controls;
using Velbebex.MVVM;

namespace Velbebex
{
	class NullWidget : IVisible, IDisposable
	{
		public void Dispose() {}
		public bool Visible { get { return true;} set {}}
	}
}
