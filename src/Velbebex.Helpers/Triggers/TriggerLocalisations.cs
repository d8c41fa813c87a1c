using Velbebex.Interfaces.Triggers;

namespace Velbebex.Helpers.Triggers
{
    /// <summary>
    /// String resource and image ids of the trigger views: labels that depend on the trigger type
    /// or on a second threshold/time, and the images of types and directions.
    /// </summary>
    public static class TriggerLocalisations
    {
        /// <summary>"Threshold 1" when a second threshold shows, else "Threshold".</summary>
        public static string ThresholdLabelConverter(bool isTwoAvailable)
        {
            return isTwoAvailable ? "Triggers.Threshold1" : "Triggers.Threshold";
        }

        /// <summary>"Time 1" when a second time shows, else "Time".</summary>
        public static string PulseTimeLabelConverter(bool isTwoAvailable)
        {
            return isTwoAvailable ? "Triggers.Time1" : "Triggers.Time";
        }

        /// <summary>The direction heading: window and runt types name it differently from edges.</summary>
        public static string DirectionLabelConverter(TriggerType type)
        {
            switch (type)
            {
                case TriggerType.Window:
                case TriggerType.WindowDropout:
                case TriggerType.WindowPulseWidth:
                    return "Triggers.WindowDirection";
                case TriggerType.PulseWidth:
                    return "Triggers.PulseDirection";
                case TriggerType.RuntPulse:
                    return "Triggers.RuntDirection";
                default:
                    return "Triggers.Direction";
            }
        }

        public static string TriggerTypeToTitleIdConverter(TriggerType type)
        {
            return "Triggers.TriggerType." + type;
        }

        public static string TriggerTypeToImageIdConverter(TriggerType type)
        {
            return TriggerTypeToImageIdConverter(type.ToString());
        }

        /// <summary>The image of a type, or of a type and direction ("Window_Enter").</summary>
        public static string TriggerTypeToImageIdConverter(string typeAndDirection)
        {
            return "IconsImages.Triggers_" + (string.IsNullOrEmpty(typeAndDirection) ? TriggerType.None.ToString() : typeAndDirection) + "_216x136";
        }

        /// <summary>The small direction arrow on the trigger toolbar.</summary>
        public static string ToTriggerToolbarDirectionImage(ReactiveTriggerThresholdDirection direction)
        {
            return "Triggers.Direction_" + direction + "_40x72";
        }

        public static string ToResourceString(this TriggerMode mode)
        {
            return "Toolbars.TriggerMode." + mode;
        }

        public static string ToResourceString(this TriggerType type)
        {
            return TriggerTypeToTitleIdConverter(type);
        }
    }
}
