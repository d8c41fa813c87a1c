/*
 * Builds a lightbox with a tab tray above a button row: Cancel on the left, and Back, Next and
 * Finish on the right. The buttons are bound to the view model's commands. Changes to the view
 * model's validity, selected tab, last-tab flag and title update the buttons, the tray and the
 * title. Every binding, and most child widgets, go into one CompositeDisposable, which is disposed
 * with the view.
 */
using System.Reactive.Disposables;
using Gtk;
using Velbebex.Common.Types.Platform;
using Velbebex.MVVM.Base;
using Velbebex.MVVM.GTK;
using Velbebex.ViewModels.Dialogs.GuidedFlow;
using GarraRio.GTK.Controls;
using GarraRio.GTK.DialogService;
using GarraRio.GTK.Helpers.Extensions;

namespace GarraRioViews
{
  /// <summary>
  /// A light box for containing a tabbed control, with navigation buttons at the bottom
  /// </summary>
  sealed class TabbedLightboxView : LightBoxView
  {
    /// <summary>
    /// Collects the bindings and widgets created below; disposed in Dispose(true).
    /// </summary>
    private readonly CompositeDisposable subscriptions = new();

    private readonly TabbedLightboxViewModel m_tabbedLightBoxViewModel;

    private OptionsTabTray m_tabbedControl;

    private FixedButton m_finishButton;
    private FixedButton m_nextButton;
    private FixedButton m_backButton;
    private FixedButton m_cancelButton;

    /// <inheritdoc />
    public TabbedLightboxView(TabbedLightboxViewModel viewModel) : base(viewModel)
    {
      m_tabbedLightBoxViewModel = viewModel;

      // Must run first, because InstantiateViewModel dereferences the buttons and the tray created
      // here.
      InitializeComponent();
      InstantiateViewModel();

      // Values of zero or less fall back to 450 by 442; for example, a min width of 0 and a min
      // height of 600 request 450 by 600.
      SetSizeRequest(m_tabbedLightBoxViewModel.GtkMinWidth > 0 ? m_tabbedLightBoxViewModel.GtkMinWidth : 450, m_tabbedLightBoxViewModel.GtkMinHeight > 0 ? m_tabbedLightBoxViewModel.GtkMinHeight : 442);
    }

    /// <summary>
    /// Binds the view and view model together
    /// </summary>
    private void InstantiateViewModel()
    {
      subscriptions.Add(Title.Localize(m_tabbedLightBoxViewModel.TitleResourceString, false));
      subscriptions.Add(m_finishButton.AttachObserver(m_tabbedLightBoxViewModel.FinishCommand));
      subscriptions.Add(m_cancelButton.AttachObserver(m_tabbedLightBoxViewModel.CancelCommand));
      subscriptions.Add(m_nextButton.AttachObserver(m_tabbedLightBoxViewModel.NextCommand));
      subscriptions.Add(m_backButton.AttachObserver(m_tabbedLightBoxViewModel.BackCommand));
      subscriptions.Add(m_tabbedLightBoxViewModel.AttachMethodUp(() => m_tabbedLightBoxViewModel.IsSelectedTabValid, OnIsSelectedTabValidChanged));
      subscriptions.Add(m_tabbedLightBoxViewModel.AttachMethodUp(() => m_tabbedLightBoxViewModel.SelectedTabIndex, OnSelectedTabIndexChanged));
      subscriptions.Add(m_tabbedLightBoxViewModel.AttachMethodUp(() => m_tabbedLightBoxViewModel.IsLastTab, OnIsLastTabChanged));
      subscriptions.Add(m_tabbedLightBoxViewModel.AttachMethodUp(() => m_tabbedLightBoxViewModel.TitleResourceString, OnTitleChanged));

      // Calling the handlers with the current values sets the visibility and sensitivity of Next
      // and Finish before the first change arrives.
      OnIsLastTabChanged(m_tabbedLightBoxViewModel.IsLastTab);
      OnIsSelectedTabValidChanged(m_tabbedLightBoxViewModel.IsSelectedTabValid);

      m_tabbedControl.LoadTabs(m_tabbedLightBoxViewModel.ViewModels);

      ShowAll();
    }

    private void OnTitleChanged(string newTitle)
    {
      // Each new title adds one more localization binding to the collection, and every one of them
      // is disposed with the view.
      subscriptions.Add(Title.Localize(newTitle, false));
    }

    /// <summary>
    /// Exactly one of Next and Finish is shown: Finish on the last tab, Next on every other tab.
    /// </summary>
    private void OnIsLastTabChanged(bool isLastTab)
    {
      if (isLastTab)
      {
        m_nextButton.HideAndDisableShowAll();
        m_finishButton.ShowAndEnableShowAll();
      }
      else
      {
        m_nextButton.ShowAndEnableShowAll();
        m_finishButton.HideAndDisableShowAll();
      }
      ShowAll();
    }

    private void OnSelectedTabIndexChanged(int newIndex)
    {
      m_tabbedControl.SelectedIndex = newIndex;
    }

    /// <summary>
    /// Validity gates both Next and Finish; Back and Cancel are left unchanged.
    /// </summary>
    private void OnIsSelectedTabValidChanged(bool isValid)
    {
      m_nextButton.Sensitive = isValid;
      m_finishButton.Sensitive = isValid;
    }

    /// <summary>
    /// PackEnd places widgets from the right, so the row reads Cancel on the left and Back, Next,
    /// Finish on the right.
    /// </summary>
    private void InitializeComponent() 
    {
      Content.BorderWidth = 0;
      // The tabs and the button row fill the lightbox's size request, so a tab whose content
      // scrolls (natural height near zero) still gets the room.
      Content.Valign = Align.Fill;
      Content.Halign = Align.Fill;

      m_tabbedControl = new OptionsTabTray
      {
        WidthRequest = WidthRequest
      };
      subscriptions.Add(m_tabbedControl);

      Content.PackStart(m_tabbedControl, true, true, 0);

      // Create finish button
      Label finishLabel = new();
      finishLabel.SetSizeRequest(64, 22);
      subscriptions.Add(finishLabel);
      subscriptions.Add(finishLabel.Localize("CommonTerms.Finish", false));
      m_finishButton = new FixedButton(finishLabel, true, true)
      {
        WidthRequest = 93,
        HeightRequest = 22,
        MarginLeft = 7,
        MarginTop = 10,
        MarginBottom = 10,
        MarginRight = 10
      };

      // create back button
      Label backLabel = new();
      backLabel.SetSizeRequest(64, 22);
      subscriptions.Add(backLabel);
      subscriptions.Add(backLabel.Localize("CommonTerms.Back", false));
      m_backButton = new FixedButton(backLabel, true, true)
      {
        WidthRequest = 93,
        HeightRequest = 22,
        MarginLeft = 7,
        MarginTop = 10,
        MarginBottom = 10,
        MarginRight = 10,
        Sensitive = false
      };

      // Create next button
      Label nextLabel = new();
      nextLabel.SetSizeRequest(64, 22);
      subscriptions.Add(nextLabel);
      subscriptions.Add(nextLabel.Localize("CommonTerms.Next", false));
      m_nextButton = new FixedButton(nextLabel, true, true)
      {
        WidthRequest = 93,
        HeightRequest = 22,
        MarginLeft = 7,
        MarginTop = 10,
        MarginBottom = 10,
        MarginRight = 10
      };

      // Create cancel button
      Label cancelLabel = new();
      cancelLabel.SetSizeRequest(64, 22);
      subscriptions.Add(cancelLabel);
      subscriptions.Add(cancelLabel.Localize("CommonTerms.Cancel", false));
      m_cancelButton = new FixedButton(cancelLabel, true, true)
      {
        WidthRequest = 93,
        HeightRequest = 22,
        MarginTop = 10,
        MarginBottom = 10,
        MarginLeft = 10,
        MarginRight = 0
      };

      // Create button row
      HBox box = new();
      box.PackEnd(m_finishButton, false, false, 0);
      box.PackEnd(m_nextButton, false, false, 0);
      box.PackEnd(m_backButton, false, false, 0);
      box.PackStart(m_cancelButton, false, false, 0);
      subscriptions.Add(box);
      Content.PackStart(box, false, false, 0);

      ThemeCssProvider t = new ThemeCssProvider("\r\n.tabbed_light_box_view\r\n{\r\n  background-color: {{BackwashColor}};\r\n}", null);
      Disposables.Add(t);
      t.ThemeWidget(box, "tabbed_light_box_view", false);
    }

    /// <inheritdoc />
    protected override void Dispose(bool disposing)
    {
      if (disposing)
      {
        // Disposes the bindings and the collected widgets before the base class disposes its own
        // resources.
        subscriptions.Dispose();
      }
      base.Dispose(disposing);
    }
  }
}
