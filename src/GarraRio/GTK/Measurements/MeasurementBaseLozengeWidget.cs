/*
 * Abstract GTK event box for measurement lozenges: subclasses report their view height and width
 * for a given lozenge style and raise a Disposing event.
 */
using System;
using Gtk;
using Velbebex.Measurements.Helpers;

// ReSharper disable once CheckNamespace
namespace GarraRio.GTK.Measurements
{
  public abstract class MeasurementBaseLozengeWidget : EventBox
  {
    public abstract int GetHeightOfView(ValueLozengeStyle lozengeStyle);
    public abstract int GetWidthOfView(ValueLozengeStyle lozengeStyle);
    public abstract event EventHandler Disposing;
  }
}
