using System.Diagnostics;
using Velbebex.Common.Types.Platform;
using Velbebex.Common.Types.Tracer;
using Velbebex.Interfaces.UI;

namespace Velbebex.Services
{
    /// <summary>
    /// A message box service that shows nothing: each message goes to the trace log, Show answers
    /// OK and AskYesNo answers No (the safe choice). The GTK front end uses it because its
    /// messages are shown through view models and the dialog service instead.
    /// </summary>
    public sealed class DummyMessageBoxService : IMessageBoxService
    {
        public DialogResults Show(string message, string caption)
        {
            ReactiveTracer.WriteLine(TraceLevel.Info, $"{caption}: {message}", "MessageBox");
            return DialogResults.OK;
        }

        public DialogResults AskYesNo(string message, string caption)
        {
            ReactiveTracer.WriteLine(TraceLevel.Info, $"{caption}: {message} (answered No)", "MessageBox");
            return DialogResults.No;
        }
    }
}
