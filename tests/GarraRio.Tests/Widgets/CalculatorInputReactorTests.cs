using GarraRio.GTK.Controls;
using Velbebex.Common.Types.Engineering;
using Velbebex.Common.Types.Ranges;
using Velbebex.MVVM.Base;
using Xunit;

namespace GarraRio.Tests.Widgets
{
    /// <summary>
    /// The calculator's input rules: typed input reaches the view model by the commit model, and
    /// input outside the range leaves the value as it was, with an error.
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
        public void EagerCommitsEachDigitAndPrefix()
        {
            var vm = new VoltageViewModel();
            using var reactor = Create(vm, CalculatorCommitModel.Eager);

            reactor.Input.OnNext("2");
            reactor.Input.OnNext("5");
            Assert.Equal(25.0, vm.Value.Value, 3);

            reactor.Input.OnNext("m");
            Assert.Equal(0.025, vm.Value.Value, 6);
            Assert.Equal("V", vm.Value.Unit);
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
        public void ValueOutsideTheRangeLeavesTheValueAndSetsAnError()
        {
            var vm = new VoltageViewModel();
            using var reactor = Create(vm, CalculatorCommitModel.WhenFinished);

            reactor.Input.OnNext("2");
            reactor.Input.OnNext("0");
            reactor.Input.OnNext("k");
            reactor.CommitValue();

            Assert.Equal(1.0, vm.Value.Value, 6);
            Assert.True(vm.HasErrors);
            Assert.NotEmpty(vm.GetErrors(nameof(VoltageViewModel.Value)));

            reactor.Input.OnNext("Bak");
            reactor.CommitValue();
            Assert.Equal(2000.0, vm.Value.Value, 3);
            Assert.False(vm.HasErrors);
        }
    }
}
