/*
 * Star toggle built on EnablingButton. IsFavourite reads and writes the enabled flag, which
 * chooses between the two 17×17 star masks. Sensitivity changes come in through
 * OnSensitiveChanged, which queues a state refresh on the main thread.
 */
using System.Runtime.CompilerServices;
using Gdk;
using Velbebex.MVVM.Interfaces;
using Velbebex.MVVM.IoC;

namespace GarraRio.GTK.Controls.Themed
{
  public class FavouriteStarButton : EnablingButton
  {
    private readonly ISynchronizer _synchronizer = VelbebexIoC.Default.Resolve<ISynchronizer>();

    public FavouriteStarButton(bool initialState)
      : base("Toolbars.StarUnselect.Image", "Toolbars.Star.Image", false, 17, 17)
    {
      // Setting this runs OnStateChanged, so the right star shows from the start.
      IsEnabled = initialState;
      InitialiseControl();
      InitialiseBindings();
    }

    private void InitialiseControl()
    {
      Events |= (EventMask)0xFFFFFE;
      Hexpand = true;
      StyleContext.AddClass(CorneredClass);
    }

    public bool IsFavourite
    {
      get => IsEnabled;
      set => IsEnabled = value;
    }

    private void InitialiseBindings()
    {
      // Refresh is posted through the synchronizer rather than run inline, so the image update
      // happens on the main thread.
      _synchronizer.InvokeOnMainThread(Refresh);
    }

    public void OnSensitiveChanged(bool isSensitive)
    {
      Sensitive = isSensitive;
      InitialiseBindings();
    }

    private void Refresh()
    {
      OnStateChanged(State);
    }
  }
}
