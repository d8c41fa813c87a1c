/*
 * Checks view location and the IoC container. The locator maps a view-model type to a view and
 * builds it from the view model plus extra constructor arguments, including for derived view-model
 * types. The container gives one shared instance per registration under the default name and
 * injects it through the constructor marked IoCConstructor. Registering the same type again
 * replaces that instance.
 */
using Gtk;
using Velbebex.MVVM.Base;
using Velbebex.MVVM.IoC;
using Velbebex.MVVM.ViewLocation;
using Xunit;

namespace GarraRio.Tests.Framework
{
    [Collection("Gtk")]
    public class LocatorAndIoCTests
    {
        public class SampleViewModel : ViewModelBase
        {
        }

        public class DerivedViewModel : SampleViewModel
        {
        }

        public class SampleView : Label
        {
            /// <summary>
            /// The arguments after the view model are passed in order as width and flag, so
            /// CreateView's 87 and true end up here.
            /// </summary>
            public SampleView(SampleViewModel viewModel, int width, bool flag)
            {
                ViewModel = viewModel;
                WidthRequest = width;
                Flag = flag;
            }

            public SampleViewModel ViewModel { get; }
            public bool Flag { get; }
        }

        public interface IService
        {
        }

        public class Service : IService
        {
        }

        public class Consumer
        {
            public Consumer()
            {
            }

            /// <summary>
            /// The marked constructor is chosen over the parameterless one, so the service is
            /// injected.
            /// </summary>
            [IoCConstructor]
            public Consumer(IService service) => Service = service;

            public IService Service { get; }
        }

        public LocatorAndIoCTests() => GtkFixture.Init();

        [Fact]
        public void The_locator_builds_the_registered_view_with_its_extra_arguments()
        {
            var locator = new ViewLocator();
            locator.Register<SampleViewModel, SampleView>();
            var vm = new DerivedViewModel();

            var view = locator.CreateView(vm.GetType(), vm, 87, true) as SampleView;

            // A derived view-model type counts as registered through its base type's registration.
            Assert.True(locator.IsRegistered(typeof(DerivedViewModel)));
            Assert.NotNull(view);
            Assert.Same(vm, view.ViewModel);
            Assert.Equal(87, view.WidthRequest);
            Assert.True(view.Flag);
        }

        [Fact]
        public void The_IoC_gives_the_same_instance_under_all_three_names()
        {
            var ioc = VelbebexIoC.Default;
            ioc.Register<IService, Service>();
            ioc.Register<Consumer>();

            var plain = ioc.Resolve<IService>();
            // Resolving by this string and by the DefaultInstanceName constant both give the same
            // instance as an unnamed resolve.
            Assert.Same(plain, ioc.Resolve<IService>("VelbebexIoC.DefaultInstanceName"));
            Assert.Same(plain, ioc.Resolve<IService>(VelbebexIoC.DefaultInstanceName));
            Assert.Same(plain, ioc.Resolve<Consumer>().Service);

            // Registering the same pair again makes the next resolve return a new instance.
            ioc.Register<IService, Service>();
            Assert.NotSame(plain, ioc.Resolve<IService>());
        }
    }
}
