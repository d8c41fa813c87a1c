namespace Velbebex.GarraRio.Reactive.Probes
{
    /// <summary>
    /// How the probe a loaded file expects on a channel matches the probes available here.
    /// </summary>
    public enum ProbeMatchItemState
    {
        /// <summary>The same probe is available.</summary>
        Full,

        /// <summary>A probe of another generation with the same name, unit and scaling is available.</summary>
        IntergenerationMatch,

        /// <summary>A probe with the same unit and scaling but fewer options is available.</summary>
        ReducedMatch,

        /// <summary>The chosen probe has another unit or scaling.</summary>
        Incompatible,

        /// <summary>The expected probe's unit is empty or unknown.</summary>
        UnknownUnit,

        /// <summary>No such probe here; the file's own definition will be used.</summary>
        Missing
    }
}
