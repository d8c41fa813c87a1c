/*
 * Mirrors the channel settings model into the properties sheet's three lists, building tiles at
 * construction and rebuilding them on the model events it subscribes to. Analog tiles are rebuilt
 * as a whole when a channel's availability changes, and port tiles when the port count changes.
 * Group tiles are compared against the model's group collection. This class disposes the tiles it
 * replaces; Dispose only unhooks the events.
 */
using System;
using System.Collections.Specialized;
using System.ComponentModel;
using System.Linq;
using Velbebex.GarraRio.Model.Channels;
using Velbebex.ViewModels.DigitalChannels;
using Velbebex.ViewModels.MainWindow;

namespace Velbebex.ViewModels.ChannelOptions
{
    /// <summary>
    /// Keeps the channel entries of the properties sheet in step with the channels model: one tile
    /// per available analog channel, one per digital port of the device, one per digital group.
    /// </summary>
    public sealed class ChannelsSheetPopulator : IDisposable
    {
        private readonly ChannelSettingsModel _model;
        private readonly PropertiesSheetViewModel _sheet;

        public ChannelsSheetPopulator(ChannelSettingsModel model, PropertiesSheetViewModel sheet)
        {
            _model = model;
            _sheet = sheet;
            RebuildChannels();
            RebuildPorts();
            RebuildGroups();
            _model.PropertyChanged += OnModelChanged;
            _model.DigitalGroups.CollectionChanged += OnGroupsChanged;
            // Only the channels present at this point are watched, and Dispose unhooks the same
            // set.
            foreach (var channel in _model.Channels) channel.PropertyChanged += OnChannelChanged;
        }

        private void OnModelChanged(object sender, PropertyChangedEventArgs e)
        {
            if (e.PropertyName == nameof(ChannelSettingsModel.DigitalPortCount)) RebuildPorts();
        }

        private void OnChannelChanged(object sender, PropertyChangedEventArgs e)
        {
            if (e.PropertyName == nameof(ChannelSettings.IsAvailable)) RebuildChannels();
        }

        private void OnGroupsChanged(object sender, NotifyCollectionChangedEventArgs e) => RebuildGroups();

        private void RebuildChannels()
        {
            var old = _sheet.ChannelList.ToList();
            _sheet.ChannelList.Clear();
            foreach (var channel in _model.Channels.Where(c => c.IsAvailable))
                _sheet.ChannelList.Add(new ChannelOptionsViewModel(_model, channel.Index));
            // Old tiles are disposed only after the new ones are in the list, so no disposed tile
            // stays in it.
            foreach (var vm in old) vm.Dispose();
        }

        private void RebuildPorts()
        {
            // Only port tiles are removed, so other entries in the list stay, and the new port
            // tiles are appended after them.
            var old = _sheet.DigitalPortsList.OfType<DigitalPortGroupViewModel>().ToList();
            foreach (var vm in old)
            {
                _sheet.DigitalPortsList.Remove(vm);
                vm.Dispose();
            }

            // For example, a port count of 2 makes tiles for the first two ports only.
            foreach (var port in _model.DigitalPorts.Take(_model.DigitalPortCount))
                _sheet.DigitalPortsList.Add(new DigitalPortGroupViewModel(_model, port));
        }

        private void RebuildGroups()
        {
            var existing = _sheet.DigitalGroupsList.OfType<DigitalGroupViewModel>().ToList();
            // Tiles whose group has left the model are removed and disposed; tiles for groups
            // still present are kept as they are, and only groups without a tile get a new one.
            foreach (var vm in existing.Where(vm => !_model.DigitalGroups.Contains(vm.Group)))
            {
                _sheet.DigitalGroupsList.Remove(vm);
                vm.Dispose();
            }

            foreach (var group in _model.DigitalGroups.Where(g => existing.All(vm => vm.Group != g)))
                _sheet.DigitalGroupsList.Add(new DigitalGroupViewModel(_model, group));
        }

        public void Dispose()
        {
            _model.PropertyChanged -= OnModelChanged;
            _model.DigitalGroups.CollectionChanged -= OnGroupsChanged;
            foreach (var channel in _model.Channels) channel.PropertyChanged -= OnChannelChanged;
        }
    }
}
