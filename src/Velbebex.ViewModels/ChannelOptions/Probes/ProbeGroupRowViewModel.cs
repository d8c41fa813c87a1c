/*
 * Holds one row of parent probe buttons and the child buttons of whichever parent is expanded.
 * Each parent raises ExpandRequested, and the row then either toggles that parent or switches the
 * expansion to it, replaces the child collection and raises IndexOfExpandedButton. The row
 * disposes its buttons and children. It builds a k-factor editor only when one of its probes has a
 * gain factor.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Velbebex.Common.Types.Collections;
using Velbebex.GarraRio.Model.Channels;
using Velbebex.Interfaces.Probes;
using Velbebex.MVVM.Base;
using Velbebex.ViewModels.Controls;

namespace Velbebex.ViewModels.ChannelOptions.Probes
{
    /// <summary>
    /// One row of up to three parent buttons of a probe group. A parent with several probes expands
    /// the row to show them as child buttons; the row holding a probe with a gain factor carries its
    /// k-factor editor.
    /// </summary>
    public class ProbeGroupRowViewModel : ItemGroupRowViewModelBase
    {
        private readonly ChannelSettings _channel;
        private readonly List<ProbeParentButtonViewModelBase> _buttons;
        private readonly SynchronizedCollection<ViewModelBase> _children = new SynchronizedCollection<ViewModelBase>();
        /// <summary>
        /// Null whenever the row is collapsed; IndexOfExpandedButton then reports -1.
        /// </summary>
        private ProbeParentButtonViewModelBase _expandedButton;

        public ProbeGroupRowViewModel(ChannelSettings channel, ProbeGroup probeGroup, IEnumerable<ProbeParentButtonViewModelBase> buttons)
        {
            _channel = channel;
            ProbeGroup = probeGroup;
            _buttons = buttons.ToList();
            foreach (var button in _buttons) button.ExpandRequested += OnExpandRequested;
            SetButtonRow(_buttons.Cast<ViewModelBase>());
            // For rows with no k-factor probe the property stays null.
            if (_buttons.Any(b => b.Probes.Any(p => p.HasKFactor))) ProbeKFactorViewModel = new ProbeKFactorViewModel(channel);

            // Opens the parent that holds the channel's current probe, so the selected child is
            // visible at once; parents without children are skipped.
            var selectedParent = _buttons.FirstOrDefault(b => b.HasChildren && b.Probes.Contains(channel.Probe));
            if (selectedParent != null) Expand(selectedParent);
        }

        public ProbeGroup ProbeGroup { get; }

        public ProbeKFactorViewModel ProbeKFactorViewModel { get; }

        public IReadOnlyList<ProbeParentButtonViewModelBase> ParentButtons => _buttons;

        public override ISynchronizedCollection<ViewModelBase> CollapsibleViewModels => _children;

        public override int IndexOfExpandedButton => _expandedButton == null ? -1 : _buttons.IndexOf(_expandedButton);

        private void OnExpandRequested(object sender, EventArgs e)
        {
            var button = (ProbeParentButtonViewModelBase)sender;
            // Pressing the expanded parent again collapses the row; pressing another parent moves
            // the expansion to it.
            if (ReferenceEquals(button, _expandedButton) && Expanded) Collapse();
            else Expand(button);
        }

        private void Expand(ProbeParentButtonViewModelBase button)
        {
            _expandedButton = button;
            Expanded = true;
            // Children are built anew from the parent's probes on every expand.
            ReplaceChildren(button.Probes.Select(p => (ViewModelBase)new ProbeChildButtonViewModel(_channel, p)));
            RaisePropertyChanged(nameof(IndexOfExpandedButton));
        }

        private void Collapse()
        {
            _expandedButton = null;
            Expanded = false;
            ReplaceChildren(Enumerable.Empty<ViewModelBase>());
            RaisePropertyChanged(nameof(IndexOfExpandedButton));
        }

        private void ReplaceChildren(IEnumerable<ViewModelBase> children)
        {
            var old = _children.ToList();
            _children.Reset(children);
            // Old children are disposed only after the collection holds the new ones.
            foreach (var vm in old) vm.Dispose();
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                foreach (var button in _buttons)
                {
                    button.ExpandRequested -= OnExpandRequested;
                    button.Dispose();
                }

                // Clearing through ReplaceChildren disposes the children currently shown.
                ReplaceChildren(Enumerable.Empty<ViewModelBase>());
                ProbeKFactorViewModel?.Dispose();
            }

            base.Dispose(disposing);
        }
    }
}
