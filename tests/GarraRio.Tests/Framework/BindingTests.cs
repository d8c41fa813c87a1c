/*
 * Checks the GTK binding helpers against a small view model. Property and method bindings follow
 * view-model changes and stop once disposed. A button bound to a command runs it on click, and its
 * sensitivity follows CanExecute. Localize fills labels from keys with arguments and refreshes
 * them when the culture changes. GTK is initialized through the shared fixture, and the "Gtk"
 * collection keeps these tests from running in parallel with other GTK tests.
 */
using System;
using System.Reactive.Linq;
using Gtk;
using Velbebex.MVVM.Base;
using Velbebex.MVVM.Commands;
using Velbebex.MVVM.GTK;
using Velbebex.MVVM.GTK.Binding;
using Xunit;

namespace GarraRio.Tests.Framework
{
    [Collection("Gtk")]
    public class BindingTests
    {
        /// <summary>
        /// Each setter goes through SetProperty, which is how the bindings learn about changes.
        /// </summary>
        private class Sample : ViewModelBase
        {
            private bool _available;
            private int _count;
            private string _name;
            public bool Available { get => _available; set => SetProperty(ref _available, value); }
            public int Count { get => _count; set => SetProperty(ref _count, value); }
            public string Name { get => _name; set => SetProperty(ref _name, value); }
        }

        public BindingTests() => GtkFixture.Init();

        [Fact]
        public void A_view_model_change_reaches_the_bound_widget()
        {
            var vm = new Sample { Available = true };
            var label = new Label();
            string seen = null;
            using (label.AttachPropertyUp(vm, () => label.Sensitive, () => vm.Available))
            using (vm.AttachMethodUp(() => vm.Name, n => seen = n))
            {
                // The binding copies the current value right away, before any change is made.
                Assert.True(label.Sensitive);
                vm.Available = false;
                vm.Name = "CH A";
                Assert.False(label.Sensitive);
                Assert.Equal("CH A", seen);
            }
            // The using block has disposed the binding, so this change no longer reaches the
            // label.
            vm.Available = true;
            Assert.False(label.Sensitive);
        }

        [Fact]
        public void A_click_runs_the_command_and_sensitivity_follows_CanExecute()
        {
            var allowed = true;
            var runs = 0;
            var command = new RelayCommand(() => runs++, () => allowed);
            var button = new Button();
            using (button.AttachObserver(command))
            {
                Assert.True(button.Sensitive);
                button.Click();
                Assert.Equal(1, runs);
                allowed = false;
                // Sensitivity is re-read only when CanExecuteChanged is raised; changing the flag
                // alone does not update the button.
                command.RaiseCanExecuteChanged();
                Assert.False(button.Sensitive);
            }
        }

        [Fact]
        public void Localize_fills_a_label_from_a_key_with_arguments_and_follows_a_language_change()
        {
            var localizer = GtkFixture.TwoLanguageLocalizer();
            var vm = new Sample { Count = 5 };
            var label = new Label();
            var title = new Label();
            // The key is formatted with Count, giving "Samples: 5". In the title, braces mark a
            // key inside literal text, so "{Test.Title} 2" gives "Title 2".
            using (label.Localize("Test.Samples", vm, () => vm.Count))
            using (title.Localize("{Test.Title} 2"))
            {
                Assert.Equal("Samples: 5", label.Text);
                Assert.Equal("Title 2", title.Text);
                vm.Count = 7;
                Assert.Equal("Samples: 7", label.Text);
                // Switching the culture refreshes the live label with the new language's text
                // while keeping the current argument of 7.
                localizer.SetCulture("de");
                Assert.Equal("Abtastwerte: 7", label.Text);
                Assert.Equal("Title 2", title.Text);
                // A missing key comes back as the key itself, and a "{}" prefix returns the rest
                // of the text unchanged.
                Assert.Equal("Missing.Key", localizer.GetString("Missing.Key"));
                Assert.Equal("literal", localizer.GetString("{}literal"));
            }
        }
    }
}
