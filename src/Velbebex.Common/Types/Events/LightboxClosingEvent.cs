/*
 * Carries the Result a lightbox closed with; the private constructor makes CreateClosingEvent the
 * only way to build one.
 */
using Velbebex.Services.Dialogs;

namespace Velbebex.Common.Types.Events
{
    /// <summary>Published when a lightbox closes, with how it ended.</summary>
    public sealed class LightboxClosingEvent
    {
        private LightboxClosingEvent(Result result)
        {
            Result = result;
        }

        public Result Result { get; }

        /// <summary>
        /// Each call returns a new event holding the given result unchanged.
        /// </summary>
        public static LightboxClosingEvent CreateClosingEvent(Result result)
        {
            return new LightboxClosingEvent(result);
        }
    }
}
