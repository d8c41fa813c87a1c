using System;
using System.Linq.Expressions;
using System.Reactive.Subjects;
using Gtk;
using Velbebex.MVVM.Base;
using Velbebex.MVVM.Binding;
using Velbebex.MVVM.GTK;
using Velbebex.MVVM.ViewLocation;
using Xunit;

namespace GarraRio.Tests.Framework
{
    /// <summary>The call forms that the views use beyond the basic ones of <see cref="BindingTests"/>.</summary>
    [Collection("Gtk")]
    public class CallFormTests
    {
        public class Sample : ViewModelBase
        {
            private bool _on;
            private double _level;
            private string _fileName;
            public bool On { get => _on; set => SetProperty(ref _on, value); }
            public double Level { get => _level; set => SetProperty(ref _level, value); }
            public string FileName { get => _fileName; set => SetProperty(ref _fileName, value); }
        }

        public class Parent : ViewModelBase
        {
            private Sample _child;
            public Sample Child { get => _child; set => SetProperty(ref _child, value); }
        }

        public class SampleView : Label
        {
            public SampleView(Sample viewModel) => ViewModel = viewModel;

            public Sample ViewModel { get; }
        }

        private bool _seen;

        public CallFormTests() => GtkFixture.Init();

        private void OnChanged(bool value) => _seen = value;

        private static void RunPending()
        {
            while (Application.EventsPending()) Application.RunIteration();
        }

        [Fact]
        public void AttachMethodUp_takes_a_method_group_and_explicit_type_arguments()
        {
            var vm = new Sample();
            var label = new Label();
            bool? explicitForm = null;
            bool? vmForm = null;
            using (label.AttachMethodUp(vm, () => vm.On, OnChanged))
            using (label.AttachMethodUp<bool>(vm, () => vm.On, b => explicitForm = b))
            using (vm.AttachMethodUp(() => vm.On, b => vmForm = b))
            {
                Assert.Null(explicitForm);
                vm.On = true;
                Assert.True(_seen);
                Assert.True(explicitForm);
                Assert.True(vmForm);
            }
            vm.On = false;
            Assert.True(_seen);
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
                Assert.Equal("b", label.Text);
                second.FileName = "c";
                Assert.Equal("c", label.Text);
                first.FileName = "x";
                Assert.Equal("c", label.Text);
            }
        }

        [Fact]
        public void Localize_writes_a_target_property_with_format_arguments()
        {
            var localizer = GtkFixture.TwoLanguageLocalizer();
            var vm = new Sample { FileName = "a.psdata" };
            var window = new Window("x");
            using (window.Localize(() => window.Title, "Test.Samples", vm,
                       new[] { (Expression<Func<object>>)(() => vm.FileName) }))
            {
                Assert.Equal("Samples: a.psdata", window.Title);
                vm.FileName = "b.psdata";
                Assert.Equal("Samples: b.psdata", window.Title);
                localizer.SetCulture("de");
                Assert.Equal("Abtastwerte: b.psdata", window.Title);
            }
            window.Destroy();
        }

        [Fact]
        public void Localize_passes_the_resource_object_through_a_converter()
        {
            GtkFixture.TwoLanguageLocalizer();
            var label = new Label();
            using (label.Localize(() => label.TooltipText, value => "[" + value + "]", "Test.Title"))
            {
                Assert.Equal("[Title]", label.TooltipText);
            }
        }

        [Fact]
        public void The_synchronizer_runs_main_thread_work_inline_and_returns_a_finished_task()
        {
            var ran = false;
            var task = Synchronizer.Current.InvokeOnMainThread(() => ran = true);
            Assert.True(ran);
            Assert.True(task.IsCompleted);
        }

        [Fact]
        public void The_locator_takes_the_view_model_by_name()
        {
            var locator = new ViewLocator();
            locator.Register<Sample, SampleView>();
            var vm = new Sample();
            var view = locator.CreateView(viewModelType: vm.GetType(), viewModel: vm) as SampleView;
            Assert.NotNull(view);
            Assert.Same(vm, view.ViewModel);
        }

        [Fact]
        public void A_binding_spec_converts_up_and_writes_back_when_two_way()
        {
            var vm = new Sample { Level = 2 };
            var scale = new Scale(Orientation.Horizontal, 0, 100, 1);
            var changed = new Subject<object>();
            using (var spec = new BindingSpec<Scale, double>(scale, () => scale.Value, changed, vm, () => vm.Level,
                       BindingDirection.TwoWay)
                   {
                       ConvertUpFunc = (type, value) => (double)value * 10
                   })
            {
                RunPending();
                Assert.Equal(20, scale.Value);
                vm.Level = 3;
                Assert.Equal(30, scale.Value);
                scale.Value = 50;
                changed.OnNext(null);
                Assert.Equal(50, vm.Level);
            }
        }
    }
}
