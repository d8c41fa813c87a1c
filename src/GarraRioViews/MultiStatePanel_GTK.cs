using Action = System.Action;
using System.Collections.Generic;
using System.Linq;
using System.Linq.Expressions;
using Gtk;
using Velbebex.MVVM.IoC;
using Velbebex.MVVM.GTK;

/// <summary>
/// Gtk specific elements on Multi State Panel
/// </summary>
namespace GarraRioViews
{
    internal sealed class ButtonStrip<TViewModel> : ButtonPanel<TViewModel> where TViewModel : Velbebex.MVVM.Base.ViewModelBase
    {
        #region -  fields & constants  -

        private readonly bool isHorizontal;

        #endregion - fields & constants -

        public ButtonStrip(TViewModel viewModel) : base(viewModel)
        {
        }
        
        /// <summary>
        /// Appends buttons in a single column; an index within the current list inserts the button
        /// there and reattaches all buttons in the new order.
        /// </summary>
        internal override void AddButton(int index, Gtk.Button button)
        {
            // it appears order comes as is - but we want to be able to insert
            // in the middle, e.g. priority over other widget(s)
            if (grid.Children.Length == 0)
            {
                grid.Attach(button, 0, 0, 1, 1);
                buttons.Add(button);
            }
            else if (index > -1 && index < buttons.Count)
            {
                // inserting the button
                buttons.Insert(index, button);
                
                // removing other widgets
                foreach (var w in grid.Children)
                {
                    grid.Remove(w);
                }
                
                // get the updated list of widgets with order instated 
                Gtk.Button? child = null;
                foreach (Gtk.Button w in buttons)
                {
                    if(child == null)
                    {
                        grid.Attach(w, 0, 0, 1, 1);
                    }
                    else
                    {
                        grid.AttachNextTo(w, child, PositionType.Bottom, 1, 1);
                    }
                    child = w;
                }
            }
            else
            {
                // An out-of-range index, -1 included, appends the button below the last one.
                Gtk.Button last = buttons.Last();
                grid.AttachNextTo(button, last, PositionType.Bottom, 1, 1);
                buttons.Add(button);
            }
        }

        /// <summary>
        /// Never assigned, so it is always false.
        /// </summary>
        protected override bool IsHorizontal => this.isHorizontal;
    }
}


/// <summary>
/// Gtk specific extensions
/// </summary>
namespace GarraRioViews
{
    internal static class ThemeClassLookup
    {
        /// <summary>
        /// A map of all the classes that can be applicable for the style rendering period.
        /// </summary>
        public static Dictionary<string, string[]> ClassesByCategory => classMap;

        /// <summary>
        /// Categories used by ApplyClass; every class that can be switched has to be listed here to
        /// be removed on a change.
        /// </summary>
        private static readonly Dictionary<string, string[]> classMap = new()
                                             {
                                             {"text", ["msb_normal_text", "msb_selected_text"]},
                                             {"border", ["enabled_border", "disabled_border"]}
                                             };
    }
}
