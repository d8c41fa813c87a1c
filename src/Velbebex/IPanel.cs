using System;

namespace Velbebex
{
	/// <summary>A panel of a window: its title text, size, selection and disposal.</summary>
	public interface IPanel : IDisposable
	{
		event EventHandler Enter;

		string Text { get; set; }

		System.Drawing.Size Size { get; }

		bool IsDisposed { get; }

		void Select();

		System.Drawing.Point PointToScreen(System.Drawing.Point point);
	}
}
