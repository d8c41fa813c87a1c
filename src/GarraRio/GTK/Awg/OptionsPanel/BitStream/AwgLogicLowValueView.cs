/*
 * Edits the logic-low level of a bit-stream waveform. A localized label sits above a plus/minus
 * group wrapping a calculator entry bound to CurrentValue and limited by Range. Its buttons call
 * LogicLowDown and LogicLowUp, and a left click on the entry pops up the calculator. IsAvailable
 * drives the sensitivity of the whole grid, and all created widgets, providers and subscriptions
 * are collected in one CompositeDisposable disposed with the view.
 */
using System;
using System.Linq.Expressions;
using Gtk;
using GarraRio.GTK.Controls;
using GarraRio.GTK.Helpers.Definitions;
using GarraRio.GTK.Helpers.Theme;
using Velbebex.Helpers.Extensions;
using Velbebex.MVVM.GTK;
using Velbebex.ViewModels.Awg.OptionsPanel.BitStream;
using CompositeDisposable = System.Reactive.Disposables.CompositeDisposable;

namespace GarraRio.GTK.Awg.OptionsPanel.BitStream
{
   /// <summary>
   /// Provides a view on top of the <see cref="AwgLogicLowValueViewModel"/> using the gtk toolkit.
   /// </summary>
   public class AwgLogicLowValueView : Grid
   {
      private readonly AwgLogicLowValueViewModel vm;
      private readonly CompositeDisposable watcher = new CompositeDisposable();

      private Label lblDescription;
      private PlusMinusGroup plusMinusGroup;
      private CalculatorEntry<AwgLogicLowValueViewModel> entry;

      public AwgLogicLowValueView(AwgLogicLowValueViewModel vm)
      {
         this.vm = vm;

         BuildViewComponents();
         BindViewModel();
         // Invalidate comes after BindViewModel, so the bindings are in place before the view
         // model refreshes.
         this.vm.Invalidate();
      }

      private void BuildViewComponents()
      {
         lblDescription = new Label { Halign = Align.Start, HeightRequest = 15 };

         entry = new CalculatorEntry<AwgLogicLowValueViewModel>(vm, viewModel => viewModel.CurrentValue,
            viewModel => viewModel.Range, PositionType.Bottom);
         watcher.Add(entry);

         EventBox ebox = new EventBox { Halign = Align.Fill, Hexpand = true, Valign = Align.Fill, Vexpand = true };
         // Wrapping the entry in an event box lets button releases over it reach OnEntryClick.
         ebox.Add(entry);
         ebox.ButtonReleaseEvent += OnEntryClick;
         // Only this dispose action unhooks the handler, since the event box is not added to the
         // watcher.
         watcher.AddDisposeAction(() => { ebox.ButtonReleaseEvent -= OnEntryClick; });

         plusMinusGroup = new PlusMinusGroup(ebox, vm.LogicLowDown, vm.LogicLowUp, UpDownGroupDimensions.ButtonWidth,
            11, false, true)
         {
            HeightRequest = 22, Halign = Align.Start, WidthRequest = 87, MarginTop = 5
         };
         watcher.Add(plusMinusGroup);

         ThemedCssProvider themedCssProvider = new ThemedCssProvider();
         watcher.Add(themedCssProvider);
         themedCssProvider.ThemeWidget(lblDescription);

         entry.StyleContext.AddClass("velbebex_medium_font_size");

         // The label spans two grid columns; the plus/minus group fills just the first.
         Attach(lblDescription, 0, 0, 2, 1);
         Attach(plusMinusGroup, 0, 1, 1, 1);
      }

      private void BindViewModel()
      {
         watcher.Add(lblDescription.Localize("SigGen.LogicLowLabel", false));

         watcher.Add(Velbebex.MVVM.GTK.Binding.WidgetBindingSpecExtensions.AttachPropertyUp(this,
            vm, () => Sensitive, returnProperty: () => vm.IsAvailable));
      }

      /// <summary>
      ///  Handles the click event on the logic low entry.
      /// </summary>
      private void OnEntryClick(object o, ButtonReleaseEventArgs a)
      {
         // A release of button 1 opens the popup; other buttons are ignored.
         if (a.Event.Button == 1)
            entry.ShowPopup();
      }

      protected override void Dispose(bool disposing)
      {
         if (disposing) watcher.Dispose();
         base.Dispose(disposing);
      }
   }
}
