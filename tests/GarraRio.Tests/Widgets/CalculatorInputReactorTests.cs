/*
 * Exercises CalculatorInputReactor, which is built from a view model, selectors for its value and
 * range, a function returning a number, and a commit model, and which takes key presses as strings
 * through its Input observer. The tests check when typed input reaches the view model: only on
 * CommitValue under WhenFinished, and as it is typed under OnClose. They also check how a unit
 * letter sets the prefix, that out-of-range entries are refused, and which magnitudes are offered.
 * VoltageViewModel is a minimal view model with a value and a range of ±10 kV.
 */
using System;
using System.IO;
using GarraRio.GTK.Controls;
using Velbebex.Common.Types.Engineering;
using Velbebex.Common.Types.Ranges;
using Velbebex.GarraRio.Model.Maths;
using Velbebex.MVVM.Base;
using Velbebex.ViewModels.MathsChannels.ValidatingTabs;
using Velbebex.ViewModels.VehicleDetails;
using Velbebex.ViewModels.VehicleDetails.Properties;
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
            /// <summary>
            /// Starting at 1 V lets the tests tell a value left unchanged from one that was
            /// written.
            /// </summary>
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
            // A minus typed after the digits negates the entry, but under WhenFinished nothing is
            // written until CommitValue.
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

            // The result is 50 V, not 50 mV, even though the value was shown in mV before typing.
            Assert.Equal(50.0, vm.Value.Value, 6);
        }

        [Fact]
        public void RefusedEntryLeavesThePreviousValue()
        {
            var vm = new VoltageViewModel();
            using var reactor = Create(vm, CalculatorCommitModel.OnClose);

            reactor.Input.OnNext("2"); // 2 V is written as typed
            for (int i = 0; i < 4; i++) reactor.Input.OnNext("0"); // 20 kV is above 10 kV

            // The test expects 1 V, the value from before the entry began, rather than the 2 V
            // written after the first key, once the entry passes 10 kV.
            Assert.Equal(1.0, vm.Value.Value, 6);
        }

        [Fact]
        public void WideRangeOffersThePlainUnitAroundTheValue()
        {
            var model = new MathsModel(new MathsLibrary(Path.Combine(Path.GetTempPath(), Guid.NewGuid() + ".txt")));
            model.BeginNew();
            var vm = new MathsChannelRangeViewModel(model) { RangeMin = new EngineeringNumber(-5.0, "V") };
            using var reactor = new CalculatorInputReactor<MathsChannelRangeViewModel>(vm, m => m.RangeMin, m => m.MathsChannelRange, () => 3, CalculatorCommitModel.OnClose);

            // A -5 V value in this range is shown in plain volts as "-5".
            Assert.Equal("-5", reactor.Value); // not -0.005 kV
            reactor.Input.OnNext("2");
            reactor.Input.OnNext("V");
            // Under OnClose, the typed "2" with "V" is written at once as 2 V.
            Assert.Equal(2.0, vm.RangeMin.Value, 6);
        }

        [Fact]
        public void MinusTypedFirstStartsANegativeEntry()
        {
            var vm = new VoltageViewModel();
            using var reactor = Create(vm, CalculatorCommitModel.WhenFinished);

            // A leading minus starts a negative entry, so "-0.5" commits as -0.5.
            foreach (var key in new[] { "-", "0", ".", "5" }) reactor.Input.OnNext(key);
            reactor.CommitValue();

            Assert.Equal(-0.5, vm.Value.Value, 6);
        }

        [Fact]
        public void EngineCapacityOffersMillilitresAndLitresOnly()
        {
            var litres = new VehicleDetailsCapacityLitresViewModel(new VehicleDetailsDraft());
            using var reactor = new CalculatorInputReactor<VehicleDetailsCapacityLitresViewModel>(litres, m => m.Litres, m => m.Range, () => 2, CalculatorCommitModel.OnClose);

            // The offered magnitudes must be exactly mL and L, in that order.
            Assert.Equal(new[] { "mL", "L" }, reactor.Magnitudes); // no nL or µL
        }
    }
}
