// Minimal shell of the batch conversion command, so that the start-up path compiles; the files
// issue (12) fills in the conversion.
using System;
using System.Diagnostics;
using Velbebex.Common.Types.Tracer;
using Velbebex.GarraRio;

namespace PPS
{
    /// <summary>
    /// The "BatchConvert" command run headless from the command line: converts the files the
    /// arguments name.
    /// </summary>
    public sealed class ln
    {
        /// <summary>Converts the files; the files area sets it.</summary>
        public static Func<string[], ApplicationSession, bool> Converter { get; set; }

        /// <summary>Runs the conversion the arguments describe (the first is "BatchConvert").</summary>
        public void a(string[] args, ApplicationSession session)
        {
            var converter = Converter;
            if (converter == null)
            {
                ReactiveTracer.WriteLine(TraceLevel.Error, "Batch conversion is not available", "Files");
                return;
            }

            if (!converter(args, session))
            {
                ReactiveTracer.WriteLine(TraceLevel.Error, "Batch conversion failed", "Files");
            }
        }

        public override string ToString() => "batch conversion";
    }
}
