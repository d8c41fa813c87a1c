// Stand-in for the maker's file-upload web service ("Save and upload"), which cannot be had here:
// no network is used, and no upload ever succeeds.
using System.Collections.Generic;

namespace Velbebex.Services.WebServices
{
    /// <summary>Stand-in for the file-upload web service.</summary>
    public static class UploadService
    {
        /// <summary>Uploads the saved files; returns whether they were uploaded (here never).</summary>
        public static bool Upload(IReadOnlyList<string> files) => false;
    }
}
