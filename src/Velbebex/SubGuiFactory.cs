/*
 * Factory that returns a new SmartTriggerEditor, LogicTriggerSubGui or DigitalTriggerSubGui on
 * every call, each typed by its interface.
 */
namespace Velbebex
{
	internal class SubGuiFactory : IDataProvider
	{
		public ISmartTriggerEditor CreateStandardAdvancedSubGui()
		{
			return new SmartTriggerEditor();
		}

		public ILogicTriggerSubGui CreateLogicTriggerSubGui()
		{
			return new LogicTriggerSubGui();
		}

		public IDigitalTriggerSubGui CreateDigitalTriggerSubGui()
		{
			return new DigitalTriggerSubGui();
		}
	}
}
