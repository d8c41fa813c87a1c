/*
 * Checks TriggerOptionsPanelViewModel without any widgets. The type choices, the mode row and the
 * threshold step commands write to the shared TriggerSettings, and the visibility of the panel's
 * sections follows those settings. Each panel is disposed by its using block.
 */
using System.Linq;
using Velbebex.GarraRio.Model.Triggers;
using Velbebex.Interfaces.Triggers;
using Velbebex.ViewModels.OptionsPanel;
using Xunit;

namespace GarraRio.Tests.Triggers
{
    public class TriggerViewModelTests
    {
        [Fact]
        public void Choosing_a_window_type_offers_window_directions_and_shows_threshold_2()
        {
            var settings = new TriggerSettings();
            using (var panel = new TriggerOptionsPanelViewModel(settings))
            {
                Assert.False(panel.ChannelCategoryViewModel.TriggerThreshold2VM.IsVisible);

                panel.TriggerTypeVM.Choices.Single(c => c.TriggerType == TriggerType.Window).SelectTriggerTypeCommand.Execute(null);

                // The directions are compared as strings, in this order, and Enter is selected
                // first.
                Assert.Equal(new[] { "Enter", "Exit", "EnterOrExit" }, panel.ChannelCategoryViewModel.TriggerDirectionVM.AvailableDirectionCollection);
                Assert.Equal("Enter", panel.ChannelCategoryViewModel.TriggerDirectionVM.CurrentDirection);
                Assert.True(panel.ChannelCategoryViewModel.TriggerThreshold2VM.IsVisible);
                Assert.False(panel.TimeCategoryViewModel.IsVisible);
            }
        }

        [Fact]
        public void The_mode_row_sets_the_mode_and_none_hides_the_sections()
        {
            var settings = new TriggerSettings();
            using (var panel = new TriggerOptionsPanelViewModel(settings))
            {
                // The mode row takes the mode as its display string, and this is parsed into
                // TriggerMode.None.
                panel.TriggerModeVM.CurrentMode = "None";

                Assert.Equal(TriggerMode.None, settings.Mode);
                Assert.False(panel.ChannelCategoryViewModel.IsVisible);
                Assert.False(panel.HorizontalCategoryViewModel.IsVisible);
                // While its sections are hidden, the mode row itself stays available.
                Assert.True(panel.TriggerModeVM.IsAvailable);
            }
        }

        [Fact]
        public void The_threshold_buttons_step_threshold_1_within_the_source_range()
        {
            var settings = new TriggerSettings { SourceRange = 5 };
            using (var panel = new TriggerOptionsPanelViewModel(settings))
            {
                var threshold = panel.ChannelCategoryViewModel.TriggerThreshold1VM;
                // One step from 0 gives 0.1. One hundred more steps would reach 10.1, but the
                // value stops at SourceRange 5; both checks compare to 6 decimal places.
                threshold.NextThreshold.Execute(null);
                Assert.Equal(0.1, settings.Threshold1, 6);
                for (int i = 0; i < 100; i++)
                {
                    threshold.NextThreshold.Execute(null);
                }
                Assert.Equal(5, settings.Threshold1, 6);
            }
        }
    }
}
