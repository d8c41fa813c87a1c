/*
 * Shows one sound-file choice as a selectable button carrying the file name, next to an open
 * button. Clicking the name button runs the view model's Select, the open button runs SelectFile,
 * and the name button's selected look follows IsSelected. The label shows Filename, or the
 * localized text for DefaultResourceId when Filename is blank. The view model is invalidated after
 * binding, and every widget and binding is released through one CompositeDisposable on dispose.
 */
using System;
using System.Linq.Expressions;
using System.Reactive.Disposables;
using Gtk;
using Velbebex.MVVM.Base;
using Velbebex.MVVM.GTK;
using Velbebex.MVVM.IoC;
using Velbebex.MVVM.Resources;
using Velbebex.ViewModels.Actions.ActionCallbacks.CallbackItems.Options.Sounds;
using GarraRio.GTK.Controls;
using GarraRio.GTK.Controls.Themed;
using Velbebex.Services.Themes;

namespace GarraRioViews
{
	internal sealed class SoundCustomFileView : Grid
	{
		private readonly SoundCustomFilePreferenceViewModel viewModel;
		private ThemedGridButton filebutton;
		private FixedSizedTextBox filenamelabel;
		private ThemedGridButton openbutton;

		private readonly CompositeDisposable subscriptions = new CompositeDisposable();
		private readonly Localizer localizer = VelbebexIoC.Default.Resolve<Localizer>();
		public SoundCustomFileView(SoundCustomFilePreferenceViewModel vm)
		{
			viewModel = vm;
			SetupComponents();
			BindToViewModel();
			((ViewModelBase)viewModel).Invalidate();
		}
		private void SetupComponents()
		{
			// Three homogeneous columns: the file button spans columns 0 and 1 and the open button
			// takes column 2, so the name gets two thirds of the width.
			ColumnHomogeneous = true;
			ColumnSpacing = 6;
			Valign = Align.Fill;
			Vexpand = false;
			Halign = Align.Fill;
			Hexpand = false;
			this.SetupFileButton();
			this.SetupOpenButton();
			ShowAll();
		}
		private void SetupFileButton()
		{
			filebutton = new ThemedGridButton(false, Align.Center, Align.Fill){HeightRequest = 22, Valign = Align.Center, Halign = Align.Fill, Hexpand = true, Rounded = true, Bordered = true,};
			filebutton.StyleContext.AddClass("ptib_normal");
			filenamelabel = new FixedSizedTextBox(){Valign = Align.Center, Halign = Align.Fill, Hexpand = false, Vexpand = false, Ellipsize = Pango.EllipsizeMode.Middle, CropText = true, MaxFontSize = FontSizeVariables.FixedTextMaxFontSize, MarginLeft = 4,};
			// As in the callback item view, the sizer's allocated width sets the label's MaxWidth
			// in SizeAllocated.
			FixedBox filebuttonsizer = new FixedBox(true,false){Hexpand=true,Vexpand=true,};
            filebuttonsizer.SizeAllocated+=this.SizeAllocated;
			subscriptions.Add(Disposable.Create(()=>filebuttonsizer.SizeAllocated-=this.SizeAllocated));
			filebuttonsizer.Add(filenamelabel);
			filebutton.ContentGrid.Add(filebuttonsizer);
			Attach(filebutton,0,0,2,1);
			subscriptions.Add(filebutton);
			subscriptions.Add(filenamelabel);
            subscriptions.Add(filebuttonsizer);
		}
		private void SetupOpenButton()
		{
			openbutton = new ThemedImageButton("IconsImages.Actions_Open_104x64", false, 26, 16, Align.Center, Align.Center, null){Bordered = true, Rounded = true,};
			Attach(openbutton,2,0,1,1);
			subscriptions.Add(openbutton);
		}
		private void BindToViewModel()
		{
			// One-way, from view model to button: each change to IsSelected sets
			// filebutton.IsSelected.
			subscriptions.Add(viewModel.AttachMethodUp(()=>viewModel.IsSelected,selected=>filebutton.IsSelected=selected));
			subscriptions.Add(filebutton.AttachObserver(viewModel.Select));
			// Tracks Filename. A null or whitespace name falls back to the string for
			// DefaultResourceId; otherwise the file name is shown. In both cases a fixed prefix
			// comes first.
			subscriptions.Add(filenamelabel.Localize(()=>filenamelabel.ContentText,viewModel,new Expression<Func<object>>[] { ()=>viewModel.Filename }, _ => "\\{}" + (string.IsNullOrWhiteSpace(viewModel.Filename) ? localizer.GetString(viewModel.DefaultResourceId) : viewModel.Filename)));
			subscriptions.Add(openbutton.AttachObserver(viewModel.SelectFile));
		}
		/// <summary>
		/// For example, a sizer 200 pixels wide gives a MaxWidth of 190, and any width of 10 pixels
		/// or less gives 1.
		/// </summary>
		private void SizeAllocated(object o, Gtk.SizeAllocatedArgs args)
		{
			//We take the width given by the parent and remove the width of the icon and spacing all in pixels which we know from the current theme/settings
			filenamelabel.MaxWidth = Math.Max(args.Allocation.Width-10,1); //OnSizeAllocated can be called as early as the one after Show() hence why it can be negative at this point
		}
		protected override void Dispose(bool disposing)
		{
			if (disposing)
			{
				subscriptions.Dispose();
			}
			base.Dispose(disposing);
		}
	}
}
