using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.IO;

namespace Velbebex.GarraRio.Model.Actions
{
    /// <summary>
    /// Exports the decoded serial data of the chosen decoders to a file, through the exporter the
    /// serial-decoding area sets on <see cref="ActionsModel.DecodedDataExporter"/>.
    /// </summary>
    public class ExportDecoderCallback : ActionCallback
    {
        private string _location;

        public ExportDecoderCallback() : base(ActionCallbackType.ExportDecoder)
        {
        }

        public string Location { get => _location; set => SetProperty(ref _location, value); }

        /// <summary>The names of the decoders whose data is exported.</summary>
        public ObservableCollection<string> Sources { get; } = new ObservableCollection<string>();

        public override bool Execute(ActionContext context, ActionsModel model)
        {
            if (model?.DecodedDataExporter == null || string.IsNullOrWhiteSpace(Location) || Sources.Count == 0)
            {
                return false;
            }
            string directory = Path.GetDirectoryName(Path.GetFullPath(Location));
            if (!string.IsNullOrEmpty(directory))
            {
                Directory.CreateDirectory(directory);
            }
            return model.DecodedDataExporter(new List<string>(Sources), Location);
        }
    }
}
