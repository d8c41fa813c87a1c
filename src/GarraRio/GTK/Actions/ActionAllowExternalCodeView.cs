/*
 * Shows an on/off switch for running external code: a description label with a context-help
 * button, above a two-button panel whose Off and On buttons invoke the view model's Disallow and
 * Allow. The constructor builds the widgets first. It then binds the label text and the view's
 * visibility to the view model, and only then calls Invalidate. Every widget, binding and theme
 * provider created here goes into one CompositeDisposable, which is released when the view is
 * disposed.
 */
using System.Linq.Expressions;
using Gtk;
using GarraRio.GTK.Controls;
using GarraRio.GTK.Helpers.Theme;
using GarraRioViews;
using Velbebex.MVVM.GTK;
using Velbebex.ViewModels.Actions;
using CompositeDisposable = System.Reactive.Disposables.CompositeDisposable;

namespace GarraRio.GTK.Actions
{
   /// <summary>
   /// Provides a way to allow/disallow external code execution for <see cref="ActionAllowExternalCodeViewModel"/> using the GTK toolkit.
   /// </summary>
   public class ActionAllowExternalCodeView : Grid
   {
      private readonly ActionAllowExternalCodeViewModel vm;
      private readonly CompositeDisposable watcher = new CompositeDisposable();

      private Label lblDescription;

      public ActionAllowExternalCodeView(ActionAllowExternalCodeViewModel vm)
      {
         this.vm = vm;

         this.BuildViewComponents();
         this.BindViewModel();
         // Invalidate runs after BindViewModel, so the label and visibility bindings already exist
         // when the view model is asked to refresh.
         this.vm.Invalidate();
      }

      private void BuildViewComponents()
      {
         this.Hexpand = true;
         this.Vexpand = true;
         this.Valign = Align.Fill;
         this.Halign = Align.Fill;
         // Equal column widths make the layout proportional. The help row spans three columns and
         // the button panel two, so the buttons take two thirds of the grid's width.
         ColumnHomogeneous = true;
         this.lblDescription = new Label { HeightRequest = 15, Halign = Align.Start, Valign = Align.End };

         // The label is owned by the watcher, so it is disposed together with this view.
         this.watcher.Add(this.lblDescription);

         ContextHelpButton chb = new ContextHelpButton("ContextHelp.Actions_AllowExternal", "IconsImages.General_InfoButton_alpha_40x40", "");

         HBox helpContainer = new HBox() { Halign = Align.Fill, Valign = Align.Fill, MarginBottom = 5 };

         helpContainer.PackStart(this.lblDescription, false, false, 0);
         helpContainer.PackStart(chb, false, false, 8);

         ButtonPanel<ActionAllowExternalCodeViewModel> buttonPanel = new ButtonPanel<ActionAllowExternalCodeViewModel>(this.vm)
         {
            Halign = Align.Fill,
            Hexpand = true,
            Valign = Align.Start,
            HeightRequest = 22,
            ColumnHomogeneous = true,
         };
         this.watcher.Add(buttonPanel);

         buttonPanel.CreateButton(this.vm.Disallow, model => model.IsDisallowed, "CommonTerms.Off", -1, true, false, -1, -1, false, true).HeightRequest = 22;

         buttonPanel.CreateButton(this.vm.Allow, model => model.IsAllowed, "CommonTerms.On", -1, false, true, -1, -1, false, true).HeightRequest = 22;

         this.Attach(helpContainer, 0, 0, 3, 1);
         this.Attach(buttonPanel, 0, 1, 2, 1);

         this.BindTheme();
      }

      private void BindTheme()
      {
         ThemedCssProvider themedCssProvider = new ThemedCssProvider();
         this.watcher.Add(themedCssProvider);
         themedCssProvider.ThemeWidget(this.lblDescription);
      }

      private void BindViewModel()
      {
         watcher.Add(lblDescription.Localize("Actions.AllowExternalCode_Label", false));
         watcher.Add(vm.AttachMethodUp(()=> vm.IsVisible, visible =>
         {
            // NoShowAll is set before ShowAll. When hidden, NoShowAll = true keeps ShowAll from
            // showing this grid again. When visible, it is cleared so ShowAll reveals the grid and
            // all its children.
            NoShowAll = !visible;
            Visible = visible;
            ShowAll();
         }));
      }

      protected override void Dispose(bool disposing)
      {
         // Owned resources are released only on explicit disposal; the base class is disposed in
         // either case.
         if (disposing) watcher.Dispose();
         base.Dispose(disposing);
      }
   }
}
