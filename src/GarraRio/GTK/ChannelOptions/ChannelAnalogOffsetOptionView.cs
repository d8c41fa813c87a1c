/*
 * Shows a localized label above a PlusMinusGroup whose centre is a fixed-size EventBox holding a
 * CalculatorEntry bound to the view model's Offset and Range; Decrease and Increase are the
 * group's step actions. Two view model flags drive it separately: IsAvailable shows or hides the
 * whole grid, while IsEnabled sets only the group's Sensitive. A left-click release on the event
 * box opens the entry's popup. That handler is hooked in InitLayout and unhooked in Dispose,
 * before the shared CompositeDisposable is released.
 */
using System;
using Gtk;

using Velbebex.Common.Types.Engineering;
using Velbebex.Common.Types.Ranges;
using GarraRio.GTK.Controls;
using GarraRio.GTK.Helpers.Extensions;
using GarraRio.GTK.Helpers.Theme;
using Velbebex.ViewModels.ChannelOptions;
using Velbebex.MVVM.GTK.Binding;
using Velbebex.MVVM.Base;
using GarraRio.GTK.Support.Localisation;

namespace GarraRio.GTK.ChannelOptions
{
    public class ChannelAnalogOffsetOptionView : Grid
    {
        private readonly ChannelAnalogOffsetOptionViewModel vm;
        private readonly System.Reactive.Disposables.CompositeDisposable d = new System.Reactive.Disposables.CompositeDisposable();

        private CalculatorEntry<ChannelAnalogOffsetOptionViewModel> offsetValueEntry;
        private Label offsetLabel;
        private PlusMinusGroup analogOffsetGroup;
        private EventBox offsetEntryEventBox;


        public ChannelAnalogOffsetOptionView(ChannelAnalogOffsetOptionViewModel vm)
        {
            this.vm = vm;

            InitLayout();
            InitBindings();
            vm.Invalidate();
        }

        private void InitLayout()
        {
            Hexpand = true;
            Halign = Align.Fill;
            
            offsetLabel = new Label
            {
                Halign = Align.Start,
                Hexpand = true,
                Valign = Align.End,
                HeightRequest = 15,
            };
            
            offsetValueEntry = new CalculatorEntry<ChannelAnalogOffsetOptionViewModel>(vm, vm => (vm.Offset),
                vm => (vm.Range));
            d.Add(offsetValueEntry);


            
            // The EventBox fixes the entry's area at 92 by 22 and receives button releases over
            // it. The handler is attached here, not in a separate method, so Dispose must detach
            // it by name.
            offsetEntryEventBox = new EventBox{
                    Child =  offsetValueEntry,
                    HeightRequest = 22,
                    WidthRequest = 92,
                }
                ;
            offsetEntryEventBox.ButtonReleaseEvent += ShowCalculatorPopup;
            
            analogOffsetGroup = new PlusMinusGroup(offsetEntryEventBox, vm.Decrease, vm.Increase,
                20, 11, false,true)
            {
                Halign = Align.Fill,
                Hexpand = true,
                Valign = Align.End,
                HeightRequest = 22,
                MarginTop = 5,
            };
            d.Add(analogOffsetGroup);

            Attach(offsetLabel, 0, 0, 1, 1);

            Attach(analogOffsetGroup, 0, 1, 1, 1);

            offsetLabel.ShowAll();
            InitTheme();
        }

        private void InitBindings()
        {
            d.Add(offsetLabel.Localize("Toolbars.ChannelAnalogOffsetOptionLabel"));
            d.Add(vm.AttachMethodUp(()=>(vm.IsAvailable), OnIsAvailableChanged));
            // Only the group's Sensitive follows IsEnabled. When IsAvailable is true but IsEnabled
            // is false, the grid stays visible with the group greyed out.
            d.Add(analogOffsetGroup.AttachProperty(vm, () => analogOffsetGroup.Sensitive,
                () => vm.IsEnabled));
        }

        private void InitTheme()
        {
            var medium = new ThemedCssProvider();
            d.Add(medium);

            medium.ThemeWidget(offsetLabel, "velbebex_medium_font_size");
        }

        private void OnIsAvailableChanged(bool s)
          {
              if (s)
              {
                  this.Show();
                  return;
              }
              this.Hide();
          }

        /// <summary>
        /// Button 1 is the primary mouse button; releases of other buttons do nothing.
        /// </summary>
        private void ShowCalculatorPopup(object o, ButtonReleaseEventArgs args)
        {
            if (args.Event.Button == 1)
            {
                offsetValueEntry.ShowPopup();
            }
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                // The release handler is the only subscription not held in d, so it is removed by
                // hand here.
                offsetEntryEventBox.ButtonReleaseEvent-= ShowCalculatorPopup;
                d.Dispose();
            }

            base.Dispose(disposing);
        }
    }
}
