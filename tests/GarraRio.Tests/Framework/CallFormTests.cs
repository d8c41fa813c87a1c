/*
 * Checks finer binding rules. A property path through a child follows a newly assigned child and
 * lets go of the old one. The synchronizer runs main-thread work before returning and hands back a
 * finished task. A BindingSpec converts view-model values up to the widget and, in two-way mode,
 * writes the widget's value back when its change stream fires. RunPending drains the GTK event
 * loop so queued updates are applied before anything is asserted.
 */
using System;
using System.Reactive.Subjects;
using Gtk;
using Velbebex.MVVM.Base;
using Velbebex.MVVM.Binding;
using Velbebex.MVVM.GTK;
using Xunit;

namespace GarraRio.Tests.Framework
{
    /// <summary>The binding and synchronizer rules that the views rest on beyond the basic ones of <see cref="BindingTests"/>.</summary>
    [Collection("Gtk")]
    public class CallFormTests
    {
        public class Sample : ViewModelBase
        {
            private double _level;
            private string _fileName;
            public double Level { get => _level; set => SetProperty(ref _level, value); }
            public string FileName { get => _fileName; set => SetProperty(ref _fileName, value); }
        }

        public class Parent : ViewModelBase
        {
            private Sample _child;
            public Sample Child { get => _child; set => SetProperty(ref _child, value); }
        }

        public CallFormTests() => GtkFixture.Init();

        /// <summary>
        /// Runs GTK loop iterations until none are pending, so updates posted to the main loop have
        /// taken effect.
        /// </summary>
        private static void RunPending()
        {
            while (Application.EventsPending()) Application.RunIteration();
        }

        [Fact]
        public void A_binding_through_a_child_follows_the_new_child()
        {
            var first = new Sample { FileName = "a" };
            var second = new Sample { FileName = "b" };
            var parent = new Parent { Child = first };
            var label = new Label();
            using (label.AttachPropertyUp(parent, () => label.Text, () => parent.Child.FileName))
            {
                Assert.Equal("a", label.Text);
                parent.Child = second;
                // Replacing Child moves the binding onto the new child's FileName.
                Assert.Equal("b", label.Text);
                second.FileName = "c";
                Assert.Equal("c", label.Text);
                first.FileName = "x";
                // The old child's changes no longer reach the label once it has been replaced.
                Assert.Equal("c", label.Text);
            }
        }

        [Fact]
        public void The_synchronizer_runs_main_thread_work_inline_and_returns_a_finished_task()
        {
            var ran = false;
            var task = Synchronizer.Current.InvokeOnMainThread(() => ran = true);
            // The action has already run by the time the call returns.
            Assert.True(ran);
            Assert.True(task.IsCompleted);
        }

        [Fact]
        public void A_binding_spec_converts_up_and_writes_back_when_two_way()
        {
            var vm = new Sample { Level = 2 };
            var scale = new Scale(Orientation.Horizontal, 0, 100, 1);
            var changed = new Subject<object>();
            // changed is the widget-side signal: the widget's value is read back into the view
            // model only when it emits.
            using (var spec = new BindingSpec<Scale, double>(scale, () => scale.Value, changed, vm, () => vm.Level,
                       BindingDirection.TwoWay)
                   {
                       ConvertUpFunc = (type, value) => (double)value * 10
                   })
            {
                // The starting value is pushed to the widget only after pending GTK events run.
                RunPending();
                Assert.Equal(20, scale.Value);
                vm.Level = 3;
                Assert.Equal(30, scale.Value);
                scale.Value = 50;
                changed.OnNext(null);
                // No conversion back is set, so the widget's 50 is written to Level unchanged
                // instead of being divided by 10.
                Assert.Equal(50, vm.Level);
            }
        }
    }
}
