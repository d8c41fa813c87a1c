/*
 * Shows an Off/On button pair wired to the view model's Disable and Enable, and greys the pair out
 * while IsAvailable is false.
 */
using System.Linq.Expressions;
using Gtk;
using Velbebex.MVVM.Base;
using Velbebex.ViewModels.Actions;
using CompositeDisposable = System.Reactive.Disposables.CompositeDisposable;

namespace GarraRioViews
{
   internal sealed class ActionEnabledView : Grid
   {
      private readonly ActionEnabledViewModel vm;
      private readonly CompositeDisposable watcher = new CompositeDisposable();

      private ButtonPanel<ActionEnabledViewModel> enabledGroup;

      public ActionEnabledView(ActionEnabledViewModel vm)
      {
         this.vm = vm;

         this.BuildViewComponents();
         this.BindViewModel();
      }

      private void BuildViewComponents()
      {
         // Sensitivity is seeded from IsAvailable at construction, and BindViewModel then keeps it
         // in step with later values.
         this.enabledGroup = new ButtonPanel<ActionEnabledViewModel>(this.vm)
         {
            Halign = Align.Fill,
            Hexpand = true,
            Valign = Align.Start,
            HeightRequest = 22,
            ColumnHomogeneous = true,
            Sensitive = vm.IsAvailable
         };
         this.watcher.Add(this.enabledGroup);

         this.enabledGroup.CreateButton(this.vm.Disable, model => model.IsDisabled, "CommonTerms.Off", -1, true, false, -1, -1, false, true).HeightRequest = 22;

         this.enabledGroup.CreateButton(this.vm.Enable, model => model.IsEnabled, "CommonTerms.On", -1, false, true, -1, -1, false, true).HeightRequest = 22;

         this.Attach(this.enabledGroup, 0, 0, 1, 1);
      }

      private void BindViewModel()
      {
         // The callback only changes Sensitive, so while unavailable the buttons stay in the
         // layout, disabled, rather than being hidden.
         watcher.Add(vm.AttachMethodUp(()=> vm.IsAvailable, available => this.enabledGroup.Sensitive = available));
      }

      protected override void Dispose(bool disposing)
      {
         // Disposing the watcher also disposes the button panel added during construction.
         if (disposing) this.watcher.Dispose();
         base.Dispose(disposing);
      }
   }
}
