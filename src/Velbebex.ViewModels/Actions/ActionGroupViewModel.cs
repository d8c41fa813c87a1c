using System;
using System.Windows.Input;
using Velbebex.GarraRio.Model.Actions;
using Velbebex.MVVM.Commands;

namespace Velbebex.ViewModels.Actions
{
    /// <summary>
    /// An action's entry in the list of actions: its name; a click opens its options panel.
    /// </summary>
    public class ActionGroupViewModel : ActionViewModelBase
    {
        private Velbebex.ViewModels.OptionsPanel.ActionOptionsPanelViewModel _panel;

        public ActionGroupViewModel(ScopeAction action, ActionsModel model = null) : base(action, model)
        {
            OpenOptionsPanelCommand = new RelayCommand(OpenPanel);
        }

        public string Name => Action.Name;

        public ICommand OpenOptionsPanelCommand { get; }

        /// <summary>Names the options panel this entry opens.</summary>
        public string PanelIdentifier => "Action:" + Action.Name;

        private void OpenPanel()
        {
            if (_panel == null || _panel.IsDisposed)
            {
                _panel = new Velbebex.ViewModels.OptionsPanel.ActionOptionsPanelViewModel(Action, Model);
            }
            Velbebex.Services.OptionsPanel.OptionsPanelService.Instance.Toggle(_panel);
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                // The entry goes with its mask or action: its open panel closes before it is disposed.
                if (_panel != null && ReferenceEquals(Velbebex.Services.OptionsPanel.OptionsPanelService.Instance.CurrentViewModel, _panel))
                {
                    Velbebex.Services.OptionsPanel.OptionsPanelService.Instance.Close();
                }
                _panel?.Dispose();
            }
            base.Dispose(disposing);
        }
    }
}
