using System;
using System.Diagnostics;
using Velbebex.Common.Types.Tracer;
using Velbebex.GarraRio;
using Velbebex.GarraRio.Model.Files;

namespace PPS
{
    /// <summary>
    /// The "BatchConvert" command run headless from the command line: converts the saved files
    /// the arguments name to CSV or text (<see cref="BatchConverter"/>), and sets a non-zero exit
    /// code when any conversion fails. Nothing on its path waits for a GTK main loop.
    /// </summary>
    public sealed class BatchConvertCommand
    {
        /// <summary>Converts the files; null uses <see cref="BatchConverter.Run"/>.</summary>
        public static Func<string[], ApplicationSession, bool> Converter { get; set; }

        /// <summary>Runs the conversion the arguments describe (the first is "BatchConvert").</summary>
        public void Run(string[] args, ApplicationSession session)
        {
            var converter = Converter ?? ((arguments, _) => BatchConverter.Run(arguments));
            bool ok;
            try
            {
                ok = converter(args, session);
            }
            catch (Exception e)
            {
                ReactiveTracer.WriteLine(TraceLevel.Error, "Batch conversion failed: " + e, "Files");
                ok = false;
            }

            if (!ok)
            {
                ReactiveTracer.WriteLine(TraceLevel.Error, "Batch conversion failed", "Files");
                Environment.ExitCode = 1;
            }
        }

        public override string ToString() => "batch conversion";
    }
}
