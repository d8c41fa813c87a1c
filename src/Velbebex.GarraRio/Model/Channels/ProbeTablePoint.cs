namespace Velbebex.GarraRio.Model.Channels
{
    /// <summary>
    /// One row of a probe's scaling table: the input in volts and the output in the probe's unit.
    /// </summary>
    public struct ProbeTablePoint
    {
        public ProbeTablePoint(double input, double output)
        {
            Input = input;
            Output = output;
        }

        public double Input { get; }

        public double Output { get; }
    }
}
