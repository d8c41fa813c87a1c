using System.Collections.Generic;
using System.Collections.Specialized;
using System.Linq;
using System.Reactive.Disposables;
using System.Threading.Tasks;
using Gtk;
using GarraRio.GTK.Controls;
using GarraRio.GTK.Controls.Themed;
using Velbebex.Interfaces.Probes;
using Velbebex.MVVM.Base;
using Velbebex.ViewModels.ChannelOptions.Probes;
using static Velbebex.MVVM.Base.ViewModelBaseExtensions;


namespace GarraRioViews
{
	/// <summary>
	/// Contains a selection list view for Probe ButtonViewModels
	///
	/// The Probes are sorted into their probe groups.
	/// Each probe group is placed in its own expander.
	///
	/// </summary>
	internal sealed class ChannelProbeOptionView : VBox
	{

		/// <summary>
		/// ModelView is the main ViewModel for the view
		/// </summary>
		private readonly ChannelProbeOptionViewModel _viewModel;

		/// <summary>
		/// Container for all the children widgets.
		/// </summary>
		private VBox _container;

		/// <summary>
		/// Sub container holding an expander for each probe group
		/// </summary>
		private VBox _probeGroupContainer;

		/// <summary>
		/// Flag to ensure the selected buttons are only brought into view once on first allocation
		/// </summary>
		private bool _initialScrollDone;

		/// <summary>
		/// Parent slider to provide button focus
		/// </summary>
		private readonly IContainerHost<ThemedSlider> _slider;

		/// <summary>
		/// Common Observable Subscription cache list to make disposal less of a chore
		/// </summary>
		private readonly CompositeDisposable _disposables;

		/// <summary>
		/// Without a slider host, ScrollSelectedIntoView does nothing because of the
		/// null-conditional call.
		/// </summary>
		public ChannelProbeOptionView(ChannelProbeOptionViewModel viewModel)
			: this(viewModel, null)
		{
		}

		public ChannelProbeOptionView(ChannelProbeOptionViewModel viewModel, IContainerHost<ThemedSlider> slider)
			: base(false, 0)
		{
			_disposables = new CompositeDisposable();
			_viewModel = viewModel;
			_slider = slider;

			BuildLayout();
			// Invalidate runs before the CollectionChanged handler is attached, so row changes
			// raised during it do not rebuild the groups.
			_viewModel.Invalidate();

			WidthRequest = 182;
			MarginRight = 1;

			// Scrolling waits for the first size allocation, since child widgets have no positions
			// to scroll to before then.
			SizeAllocated += OnSizeAllocated;
			_viewModel.ProbeGroupRowViewModels.CollectionChanged += OnProbeGroupRowsChanged;

			_disposables.Add(_viewModel.AttachMethodUp(() => _viewModel.Probe, probe =>
			{
				// The delay lets the buttons update their selection state before the scroll target
				// is looked up, on the GTK main thread; a view closed meanwhile scrolls nothing.
				GLib.Timeout.Add(100, () =>
				{
					if (!_disposables.IsDisposed) ScrollSelectedIntoView();
					return false;
				});
			}));
		}

		private void OnProbeGroupRowsChanged(object sender, NotifyCollectionChangedEventArgs args)
		{
			// Any change to the rows rebuilds every group expander, not only the group that
			// changed.
			ClearProbeGroups();
			PopulateProbeGroups();
		}

		private void OnSizeAllocated(object sender, SizeAllocatedArgs args)
		{
			if (!_initialScrollDone) {
				ScrollSelectedIntoView();
			}
			// Set after the first allocation whether or not a scroll happened, so later resizes
			// never scroll.
			_initialScrollDone = true;
		}

		#region Methods

		private void ScrollSelectedIntoView()
		{
			//only bring user selected special probe buttons into view.
			var buttons = WidgetTreeCollector.GetDescendants<ThemedGridButton>(_probeGroupContainer);
			// Both the first and last selected buttons are passed so the whole selected range is
			// brought into sight; with nothing selected both are null.
			SelectedButton firstSelected = buttons.FirstOrDefault(button => button.IsSelected);
			SelectedButton lastSelected = buttons.LastOrDefault(button => button.IsSelected);

			_slider?.BringWidgetsIntoSight(new[] {firstSelected, lastSelected}, _probeGroupContainer);
		}


		private void BuildLayout()
		{
			_container = new VBox {
				MarginLeft = 10,
				MarginRight = 10,
			};
			BuildProbeGroupContainer();
			PackStart(_container, true, true, 0);
		}

		private void BuildProbeGroupContainer()
		{
			_probeGroupContainer = new VBox(false, 0);
			PopulateProbeGroups();

			_container.PackStart(_probeGroupContainer, true, true, 0);
		}

		private void AddProbeGroupExpander(ProbeGroup probeGroup)
		{
			// Deferred query: the expander receives the rows filtered by group, evaluated whenever
			// it enumerates them.
			var rows = _viewModel.ProbeGroupRowViewModels.Where(row => row.ProbeGroup == probeGroup);

			var titleResource =
				$"CommonTerms.{probeGroup}";

			// Only the loaded-probe group gets a context help entry; other groups pass an empty
			// help resource.
			var helpResource = probeGroup == ProbeGroup.LoadedProbe ? "ContextHelp.ProbesLoadedItem" : "";

			var expander = new SubViewExpander(rows, titleResource, helpResource) {
				MarginTop = 7,
				MarginBottom = 0,
				Halign = Align.Start,
				Vexpand = true,
				Valign = Align.Fill,
				WidthRequest = 192
			};
			_probeGroupContainer.PackStart(expander, true, true, 0);
		}

		private IEnumerable<ProbeGroup> GetProbeGroups()
		{
			// Group expanders appear in the order each group is first seen among the rows.
			var probeGroups = _viewModel.ProbeGroupRowViewModels.Select(row => row.ProbeGroup).Distinct();
			return probeGroups;
		}

		private void PopulateProbeGroups()
		{
			var probeGroups = GetProbeGroups();
			foreach (var probeGroup in probeGroups) {
				AddProbeGroupExpander(probeGroup);
			}
		}

		private void ClearProbeGroups()
		{
			// Children is taken as a separate collection before removal, so removing inside the
			// loop does not change what is being iterated.
			var children = _probeGroupContainer.Children;
			foreach (var child in children) {
				_probeGroupContainer.Remove(child);
				child.Dispose();
			}
		}
		#endregion
		protected override void Dispose(bool disposing)
		{
			if (disposing) {
				// Unhooked first so a late collection change cannot rebuild groups on a disposed
				// container.
				_viewModel.ProbeGroupRowViewModels.CollectionChanged -= OnProbeGroupRowsChanged;
				ClearProbeGroups();
				_disposables.Dispose();
			}
			base.Dispose(disposing);
		}
	}
}
