using GarraRio.GTK.Controls;
using Velbebex.ViewModels.SerialDecoding.Table.Controls.Filter.Setup.Options;
using System.Linq.Expressions;
using Velbebex.MVVM.Base;
using Velbebex.MVVM.GTK;
using Gtk;

namespace GarraRioViews;
/*==Class==*/
internal sealed class SerialDecodingColumnListBox : AutoCompleteListBox
{
    /*==Constructors==*/
    public SerialDecodingColumnListBox(Velbebex.ViewModels.SerialDecoding.Table.Controls.Filter.Setup.Options.SerialDecodingFilterColumnViewModel vm)
        : base(vm, false, false, false, false, null)
        => HeightRequest = 22;
}
