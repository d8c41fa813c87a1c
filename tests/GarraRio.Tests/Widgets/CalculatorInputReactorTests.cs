using GarraRio.GTK.Controls;
using Velbebex.Common.Types.Engineering;
using Velbebex.Common.Types.Ranges;
using Velbebex.MVVM.Base;
using Xunit;

namespace GarraRio.Tests.Widgets
{
    /// <summary>
    /// The calculator's WhenFinished commit model: typed input waits for the commit (the other
    /// models write as they go, see CalculatorEntryTests).
    /// </summary>
    public class CalculatorInputReactorTests
    {
        private sealed class VoltageViewModel : ViewModelBase
        {
            private EngineeringNumber _value = new EngineeringNumber(1.0, "V");

            public EngineeringNumber Value
            {
                get => _value;
                set => SetProperty(ref _value, value);
            }

            public Range<EngineeringNumber> Range { get; } = new Range<EngineeringNumber>(new EngineeringNumber(-10000.0, "V"), new EngineeringNumber(10000.0, "V"));
        }

        private static CalculatorInputReactor<VoltageViewModel> Create(VoltageViewModel vm, CalculatorCommitModel model)
        {
            return new CalculatorInputReactor<VoltageViewModel>(vm, m => m.Value, m => m.Range, () => 3, model);
        }

        [Fact]
        public void WhenFinishedCommitsOnlyOnCommit()
        {
            var vm = new VoltageViewModel();
            using var reactor = Create(vm, CalculatorCommitModel.WhenFinished);

            reactor.Input.OnNext("7");
            reactor.Input.OnNext("-");
            Assert.Equal(1.0, vm.Value.Value, 6);

            reactor.CommitValue();
            Assert.Equal(-7.0, vm.Value.Value, 6);
        }

        [Fact]
        public void TypedUnitLetterMeansNoPrefix()
        {
            var vm = new VoltageViewModel { Value = new EngineeringNumber(0.005, "V") }; // shown in mV
            using var reactor = Create(vm, CalculatorCommitModel.WhenFinished);

            reactor.Input.OnNext("5");
            reactor.Input.OnNext("0");
            reactor.Input.OnNext("V"); // typed "50 V"
            reactor.CommitValue();

            Assert.Equal(50.0, vm.Value.Value, 6);
        }
    }
}
