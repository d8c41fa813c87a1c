/*
 * Shows a localized "Hysteresis" caption above a plus/minus control whose label displays the view
 * model's HysteresisValue and whose buttons run the decrease and increase commands. The
 * constructor lays out the widgets, binds the label, then calls Invalidate on the view model.
 * Bindings, the theme provider and the plus/minus control are collected in one CompositeDisposable
 * that Dispose releases.
 */
using Gtk;
using Velbebex.MVVM.GTK;
using Velbebex.MVVM.GTK.Binding;
using Velbebex.ViewModels.DigitalChannels;
using GarraRio.GTK.Controls;
using GarraRio.GTK.Helpers.Converters;
using GarraRio.GTK.Helpers.Theme;
using System;
using System.Linq.Expressions;
using System.Reactive.Disposables;

namespace GarraRio.GTK.DigitalChannels
{
    public class DigitalPortHysteresisView : VBox
    {
        #region Private Members

        private readonly DigitalPortHysteresisViewModel viewModel;
        private Label valueLabel;
        private PlusMinusGroup plusMinusGroup;
        private readonly CompositeDisposable disposables = new CompositeDisposable();

        #endregion Private Members



        #region Constructors

        public DigitalPortHysteresisView(DigitalPortHysteresisViewModel vm)
        {
            viewModel = vm;

            this.buildLayout();
            this.setupBindings();
            viewModel.Invalidate();
        }
       
        #endregion Constructors


        #region  Methods

        private void buildLayout()
        {
            this.Halign = Align.Fill;
            this.Hexpand = true;
            Label lb = createLabel("DigitalPorts.Hysteresis");

            this.valueLabel = new Label()
            {
                Halign = Align.Fill,
                Hexpand = true
            };

            // valueLabel is passed to PlusMinusGroup rather than packed into this box, so it
            // appears only through that control.
            this.plusMinusGroup = new PlusMinusGroup(valueLabel, viewModel.DecreaseHysteresisValue, viewModel.IncreaseHysteresisValue, 20, 11, false, true) { Halign = Align.Fill, Hexpand = true, HeightRequest = 22 };
            disposables.Add(this.plusMinusGroup);

            ThemedCssProvider prov = new ThemedCssProvider();
            disposables.Add(prov);

            prov.ThemeWidget(lb);
            prov.ThemeWidget(valueLabel);

            this.PackStart(lb, false, false, 0);
            this.PackStart(this.plusMinusGroup, false, false, 0);
        }

        private void setupBindings()
        {
            // Updates valueLabel.Text whenever HysteresisValue changes, formatting the number
            // through EngineeringNumberConverter; the binding's disposable is kept so Dispose
            // detaches it.
            disposables.Add(valueLabel.Localize(() => valueLabel.Text, viewModel, new Expression<Func<object>>[] { () => viewModel.HysteresisValue }, bResult => GarraRio.GTK.Helpers.Converters.GtkConverters.EngineeringNumberConverter(bResult)));
        }

        private Label createLabel(string text)
        {
            var label = new Label
            {
                Halign = Align.Start,
                MarginTop = 15,
                MarginBottom = 5
            };
            // The text argument is a resource key, not display text; its localization binding is
            // tracked so it stops updating after Dispose.
            disposables.Add(label.Localize(text, false));

            return label;
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                disposables.Dispose();
            }

            base.Dispose(disposing);
        }

        #endregion Methods

    }
}
