using System.IO;
using Velbebex.Services.Themes;

namespace Velbebex.Helpers.SerialDecoding
{
    /// <summary>
    /// Image resource ids of the serial decoding views, keyed by the decoder's protocol name.
    /// </summary>
    public static class SerialDecodingLocalisations
    {
        /// <summary>The serial decoding icon shown when a protocol has no art of its own.</summary>
        public const string DefaultImageResourceID = "IconsImages.MoreTools_SerialDecoding_alpha_216x88";

        /// <summary>
        /// "IconsImages.SerialDecoding_&lt;protocol&gt;_104x64" when that art exists in
        /// resources/images, else the serial decoding icon.
        /// </summary>
        public static string GetImageResourceID(string protocol)
        {
            if (string.IsNullOrEmpty(protocol))
            {
                return DefaultImageResourceID;
            }

            string id = IconsImages.Prefix + "SerialDecoding_" + protocol + "_104x64";
            return File.Exists(IconsImages.GetFilePath(id)) ? id : DefaultImageResourceID;
        }
    }
}
