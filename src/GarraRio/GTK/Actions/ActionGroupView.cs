/*
 * Shows an action group as a clickable row: a group icon and an ellipsized name inside an
 * UpDownGroup. Releasing a mouse button over the icon or the name runs the view model's
 * OpenOptionsPanelCommand. The name is bound through localization and rebuilt by FormatGroupName,
 * which falls back to the raw name when no translation is found. The row's sensitivity follows the
 * command's CanExecuteChanged event. Handlers are unhooked through disposables held in one
 * CompositeDisposable, which is disposed together with the view.
 */
using System;
using System.Linq.Expressions;
using Gdk;
using Gtk;
using GarraRio.GTK.Controls;
using GarraRio.GTK.Controls.Themed;
using GarraRio.GTK.Helpers.Definitions;
using GarraRioViews;
using Velbebex.MVVM.GTK;
using Velbebex.MVVM.Resources;
using Velbebex.ViewModels.Actions;
using System.Reactive.Disposables;

namespace GarraRio.GTK.Actions
{
   /// <summary>
   ///  Provides a GTK view on top of the <see cref="ActionGroupViewModel"/>.
   /// </summary>
   public class ActionGroupView : EventBox
   {
      private readonly ActionGroupViewModel vm;
      private FixedSizedTextBox txtGroupName;
      private UpDownGroup groupName;
      /// <summary>
      /// Resolved once per view from the shared container and used only to translate the group
      /// name.
      /// </summary>
      private readonly Localizer localizer = Velbebex.MVVM.IoC.VelbebexIoC.Default.Resolve<Localizer>();
      private readonly CompositeDisposable watcher = new CompositeDisposable();

      public ActionGroupView(ActionGroupViewModel vm)
      {
         this.vm = vm;

         BuildViewComponents();
         BindViewModel();
      }

      /// <summary>
      /// Passes the view model's identifier through on each read, without caching it.
      /// </summary>
      public string PanelIdentifier => this.vm.PanelIdentifier;

      private void BuildViewComponents()
      {
         Margin = 0;
         WidthRequest = UpDownGroupDimensions.NormalWidth;

         ThemedImage img = new ThemedImage("IconsImages.Actions_Group_80x80", 16, 16){MarginLeft = 5};
         this.watcher.Add(img);
         // The text is kept 40 pixels narrower than the row, leaving space for the 16-pixel icon,
         // its 5-pixel left margin and the text's 8-pixel margin. Longer names are cut in the
         // middle.
         txtGroupName = new FixedSizedTextBox
         {
            Valign = Align.Center,
            Halign = Align.Fill,
            Hexpand = false,
            Vexpand = false,
            Ellipsize = Pango.EllipsizeMode.Middle,
            CropText = true,
            MaxFontSize = FontSizeVariables.MediumFontSize,
            MarginLeft = 8,
            MaxWidth = UpDownGroupDimensions.NormalWidth - 40,
         };
         this.watcher.Add(txtGroupName);
         // The raw name is shown until the localization binding set up in BindViewModel supplies
         // the formatted text.
         txtGroupName.ContentText = this.vm.Name;

         Grid innerGrid = new Grid { Halign = Align.Fill, Valign = Align.Center };
         innerGrid.Attach(img, 0, 0, 1, 1);
         innerGrid.Attach(txtGroupName, 1, 0, 1, 1);
         EventBox leftCompHolder = new EventBox();
         leftCompHolder.Add(innerGrid);
         leftCompHolder.ButtonReleaseEvent += LeftCompHolder_OnButtonReleaseEvent;
         // The event box itself is not added to the watcher, so this disposable is what detaches
         // the click handler when the view is disposed.
         this.watcher.Add(Disposable.Create(() => leftCompHolder.ButtonReleaseEvent -= LeftCompHolder_OnButtonReleaseEvent));
         this.groupName = new UpDownGroup(leftCompHolder, false, false, 25, false, true, null, null)
         {
            Halign = Align.Fill,
            HeightRequest = UpDownGroupDimensions.SmallHeight
         };
         this.watcher.Add(this.groupName);

         this.Add(this.groupName);
         ShowAll();
      }

      private void LeftCompHolder_OnButtonReleaseEvent(object o, ButtonReleaseEventArgs args)
      {
         this.vm.OpenOptionsPanelCommand.Execute(null);
      }

      private void BindViewModel()
      {
         this.watcher.Add(this.txtGroupName.Localize(() => this.txtGroupName.ContentText, this.vm,
            new Expression<Func<object>>[] { () => this.vm.Name }, FormatGroupName));

         this.vm.OpenOptionsPanelCommand.CanExecuteChanged += OpenOptionsPanelCommand_CanExecuteChanged;
         this.watcher.Add(Disposable.Create(() => this.vm.OpenOptionsPanelCommand.CanExecuteChanged -= OpenOptionsPanelCommand_CanExecuteChanged));
      }

      private string FormatGroupName(object[] args)
      {
         // A blank translation, such as an empty or whitespace-only string, makes the method fall
         // back to vm.Name. The chosen name is then appended to a fixed prefix.
         string localizedName = this.localizer.GetString(this.vm.Name);
         return $@"\{{}}" + (string.IsNullOrWhiteSpace(localizedName)
            ? this.vm.Name
            : localizedName);
      }

      private void OpenOptionsPanelCommand_CanExecuteChanged(object sender, EventArgs e)
      {
         // The whole row is greyed out while the command reports that it cannot execute. This runs
         // only when the command raises CanExecuteChanged.
         this.groupName.Sensitive = this.vm.OpenOptionsPanelCommand.CanExecute(null);
      }

      protected override bool OnButtonReleaseEvent(EventButton evnt)
      {
         // Left-button releases (button 1) are reported as handled without calling the base
         // handler, because of short-circuit evaluation. Releases of other buttons fall through to
         // the default handling.
         return evnt.Button == 1 || base.OnButtonReleaseEvent(evnt);
      }

      protected override void Dispose(bool disposing)
      {
         if (disposing) this.watcher.Dispose();
         base.Dispose(disposing);
      }
   }
}
