/*
 * Checks that a property stored with SetProperty publishes its name on WhenPropertyChanged only
 * when the stored value really changes.
 */
using System;
using System.Collections.Generic;
using Velbebex.MVVM.Base;
using Xunit;

namespace GarraRio.Tests.Framework
{
    public class ViewModelBaseTests
    {
        private class Sample : ViewModelBase
        {
            private int _value;
            public int Value { get => _value; set => SetProperty(ref _value, value); }
        }

        [Fact]
        public void A_changed_value_is_announced_once_and_an_equal_value_not_at_all()
        {
            var vm = new Sample();
            var seen = new List<string>();
            vm.WhenPropertyChanged.Subscribe(seen.Add);
            vm.Value = 3;
            // The second assignment repeats 3, so the list must still hold one "Value" and not
            // two.
            vm.Value = 3;
            Assert.Equal(new[] { "Value" }, seen);
        }
    }
}
