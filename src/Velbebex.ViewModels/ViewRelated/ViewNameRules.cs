using System.Linq;

namespace Velbebex.ViewModels.ViewRelated
{
    /// <summary>What a view's name may be: 1 to 32 characters, not only spaces, no control characters.</summary>
    public static class ViewNameRules
    {
        public const int MaxLength = 32;

        public static bool IsValid(string name)
        {
            return !string.IsNullOrWhiteSpace(name)
                   && name.Length <= MaxLength
                   && !name.Any(char.IsControl);
        }
    }
}
