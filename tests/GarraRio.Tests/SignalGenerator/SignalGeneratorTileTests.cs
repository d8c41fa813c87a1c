using Velbebex.GarraRio.Model.SignalGenerator;
using Velbebex.ViewModels.SignalGenerator;
using Xunit;

namespace GarraRio.Tests.SignalGenerator
{
    public class SignalGeneratorTileTests
    {
        [Fact]
        public void The_tiles_up_arrow_steps_the_frequency_once_per_click()
        {
            var settings = new SignalGeneratorSettings { Enabled = true, Frequency = 1000 };
            using (var tile = new SignalGeneratorGroupViewModel(settings))
            {
                tile.NextFrequency.Execute(null);
                Assert.Equal(2000, settings.Frequency, 6);

                tile.NextFrequency.Execute(null);
                Assert.Equal(5000, settings.Frequency, 6);
            }
        }
    }
}
