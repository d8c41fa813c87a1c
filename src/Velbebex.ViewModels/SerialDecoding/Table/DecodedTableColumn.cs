/*
 * Adapts one decoded-table column name to the table control's column interface, and serves as its
 * own enabled descriptor.
 */
using System;
using Velbebex.Common.Types.DataPresentation;
using Velbebex.Interfaces.Table;

namespace Velbebex.ViewModels.SerialDecoding.Table
{
    /// <summary>A column of the decoded table as the table control sees it; enabled follows the Fields popover.</summary>
    public sealed class DecodedTableColumn : ITableColumn, IColumnEnabledDescriptor
    {
        private bool _enabled;

        public DecodedTableColumn(string name, bool enabled)
        {
            DisplayName = name;
            _enabled = enabled;
        }

        public event Action<bool> EnabledChanged;

        public string DisplayName { get; }

        /// <summary>
        /// Alignment is always the enum's default value.
        /// </summary>
        public TextAlignment Alignment => default(TextAlignment);

        public IColumnEnabledDescriptor EnabledDescriptor => this;

        public bool IsEnabled
        {
            get => _enabled;
            set
            {
                // Setting the same value is ignored, so EnabledChanged fires only on a real change
                // and carries the new value.
                if (_enabled == value) return;
                _enabled = value;
                EnabledChanged?.Invoke(value);
            }
        }
    }
}
