using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using Velbebex.MVVM.IoC;

namespace Velbebex.ViewModels.MoreTools
{
    /// <summary>
    /// Finds the "more tools" tiles that exist: every public, non-abstract
    /// <see cref="MoreToolsViewModelBase"/> in a given namespace
    /// (...MoreTools.Toolbar, ...MoreTools.OptionsPanel or ...MoreTools.ToolsPanel), so a tool
    /// appears as soon as its area writes its tile.
    /// </summary>
    public static class MoreToolsCatalogue
    {
        public const string ToolbarNamespace = "Velbebex.ViewModels.MoreTools.Toolbar";
        public const string OptionsPanelNamespace = "Velbebex.ViewModels.MoreTools.OptionsPanel";
        public const string ToolsPanelNamespace = "Velbebex.ViewModels.MoreTools.ToolsPanel";

        /// <summary>The groups of the more-tools panel: title key and tool keys, in display order.</summary>
        public static readonly IReadOnlyList<KeyValuePair<string, string[]>> Groups = new[]
        {
            new KeyValuePair<string, string[]>("Toolbars.MoreTools.Group.File", new[]
            {
                "OpenFile", "SaveFile", "Print", "CopyAsImage", "CopyAsText", "WaveformLibrary",
                "WaveformManager", "VehicleDetails", "GuidedTests",
            }),
            new KeyValuePair<string, string[]>("Toolbars.MoreTools.Group.Setup", new[]
            {
                "ConnectDevice", "ConnectDetect", "Instruments", "AutoSetup", "DefaultSetup", "SetupWizard",
                "SetupByChannelLabel", "ChannelLabels", "ResetConfiguration", "Viewports", "FullscreenMode",
            }),
            new KeyValuePair<string, string[]>("Toolbars.MoreTools.Group.Analysis", new[]
            {
                "Measurements", "Rulers", "MathChannels", "ReferenceWaveforms", "SerialDecoding",
                "DeepMeasure", "Masks", "Actions", "Annotations", "Notes",
            }),
            new KeyValuePair<string, string[]>("Toolbars.MoreTools.Group.Help", new[]
            {
                "Settings", "Help", "About", "SendFeedback",
            }),
        };

        private static readonly List<string> Order = Groups.SelectMany(g => g.Value).ToList();

        /// <summary>The tile types of a namespace, in display order.</summary>
        public static IReadOnlyList<Type> TileTypes(string @namespace)
        {
            Type[] types;
            try
            {
                types = typeof(MoreToolsViewModelBase).Assembly.GetTypes();
            }
            catch (ReflectionTypeLoadException e)
            {
                types = e.Types.Where(t => t != null).ToArray();
            }

            return types
                .Where(t => t.Namespace == @namespace && t.IsClass && !t.IsAbstract && t.IsPublic
                            && typeof(MoreToolsViewModelBase).IsAssignableFrom(t)
                            && t.GetConstructors().Length > 0)
                .OrderBy(t => OrderOf(MoreToolsViewModelBase.KeyFromTypeName(t.Name)))
                .ThenBy(t => t.Name, StringComparer.Ordinal)
                .ToList();
        }

        /// <summary>Creates one tile of each type of the namespace. A tile that fails to build is left out.</summary>
        public static List<MoreToolsViewModelBase> CreateTiles(string @namespace, Func<MoreToolsViewModelBase, bool> filter = null)
        {
            var tiles = new List<MoreToolsViewModelBase>();
            foreach (var type in TileTypes(@namespace))
            {
                var tile = Create(type);
                if (tile == null)
                {
                    continue;
                }

                if (filter == null || filter(tile))
                {
                    tiles.Add(tile);
                }
                else
                {
                    tile.Dispose();
                }
            }

            return tiles;
        }

        /// <summary>
        /// Creates a new tile of the given type through its public constructor with the most
        /// parameters that the container can all supply (a parameterless one supplies none).
        /// Returns null when no constructor can be used or it fails.
        /// </summary>
        public static MoreToolsViewModelBase Create(Type type)
        {
            foreach (var constructor in type.GetConstructors().OrderByDescending(c => c.GetParameters().Length))
            {
                var parameters = constructor.GetParameters();
                var arguments = new object[parameters.Length];
                var usable = true;
                for (var i = 0; i < parameters.Length && usable; i++)
                {
                    try
                    {
                        arguments[i] = VelbebexIoC.Default.Resolve(parameters[i].ParameterType);
                    }
                    catch (Exception)
                    {
                        usable = false;
                    }
                }

                if (!usable)
                {
                    continue;
                }

                try
                {
                    return (MoreToolsViewModelBase)constructor.Invoke(arguments);
                }
                catch (TargetInvocationException e)
                {
                    System.Diagnostics.Trace.WriteLine($"More tools: {type.Name} could not be created: {e.InnerException?.Message}");
                    return null;
                }
            }

            return null;
        }

        private static int OrderOf(string key)
        {
            var index = Order.IndexOf(key);
            return index < 0 ? int.MaxValue : index;
        }
    }
}
