/*
 * Hosts the masks graph drawing area and connects it to the view model in two ways. Each size
 * allocation is written to the view model's Size, and each new Image from the view model is passed
 * to the graph. An image is drawn only when Size has a non-zero width and height.
 */
using Gtk;
using Velbebex;
using GarraRio.GTK.Controls;
using Velbebex.Common.Types.Drawing;
using Velbebex.MVVM.Base;
using System;
using System.Reactive;
using System.Reactive.Disposables;
using Velbebex.ViewModels.Masks;
using Velbebex.Common.Types.Drawing.Interfaces;

namespace GarraRioViews
{
	internal sealed class MasksGraphView : Grid
	{
		private const int AllEventsMask = 16777214;

		private readonly MasksGraphViewModel vm;
		private GraphArea? _graph;
		private readonly CompositeDisposable disposable = new CompositeDisposable();

		public MasksGraphView(MasksGraphViewModel vm)
		{
			this.vm = vm;

			this.InitView();
			this.Bind();

			vm.Invalidate();
		}

		private void InitView()
		{
			this.MarginLeft = 3;
			this.MarginRight = 3;
			this.MarginBottom = 3;
			this.MarginLeft = 3;
			this.MarginRight = 3;
			this.MarginBottom = 3;
			this.CanFocus = true;
			this.AppPaintable = true;
			// The grid and the EventBox that wraps the graph request the same event mask.
			this.AddEvents(AllEventsMask);
			_graph = new GraphArea() { Hexpand = true, Vexpand = true };
			disposable.Add(_graph);
			EventBox eB = new EventBox();
			eB.AddEvents(AllEventsMask);
			eB.Add(_graph);
			Attach(eB, 0, 0, 1, 1);
			ShowAll();
		}

		private void Bind()
		{
			disposable.Add(vm.AttachMethodUp(() => vm.Image, ApplyImage));
		}

		protected override void OnSizeAllocated(Gdk.Rectangle r)
		{
			// Stored before the base allocation runs, so the view model sees the new size as soon
			// as GTK assigns it.
			vm.Size = new Size(r.Width, r.Height);
			base.OnSizeAllocated(r);
		}

		protected override void Dispose(Boolean disposing)
		{
			if (disposing)
			{
				disposable.Dispose();
			}

			base.Dispose(disposing);
		}

		private void ApplyImage(IImage? image)
		{
			// Skips null images, a Size with zero width or height, and a missing graph; for
			// example, an image that arrives while Size is 500x0 is dropped rather than drawn.
			if (image == null || vm.Size.Width == 0 || vm.Size.Height == 0 || _graph == null)
			{
				return;
			}
			_graph.UpdateImage(image);
		}
	}
}
