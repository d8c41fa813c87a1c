/*
 * Shows view models as GTK dialogs or windows for the dialog service base. A modal request first
 * builds a view on the GTK main thread. It then picks a runner by the view's type: a runnable
 * dialog, a file dialog or a folder dialog. Each runs on the main thread while the caller blocks
 * on the task's Result, and the GTK response is mapped to a service result. Non-modal requests
 * open at most one window per view-model type, tracked in a static dictionary whose entries are
 * removed as windows are destroyed.
 */
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Linq;

using Velbebex.Common.Types.File;
using Velbebex.Common.Types.Platform;
using Velbebex.Interfaces.UI;
using Velbebex.MVVM.Base;
using Velbebex.ViewModels.Dialogs;
using Velbebex.ViewModels.Dialogs.File;

using Gtk;

using GarraRio.GTK.DialogService;

using Application = Gtk.Application;

using GtkDialogResult = GarraRio.GTK.DialogService.GtkResponse;

// ReSharper disable once CheckNamespace
namespace GarraRioViews;

#region Namespace: GarraRioViews
internal sealed class GtkDialogService : Velbebex.Services.Dialogs.DialogServiceBase
{
    public GtkDialogService(Velbebex.Common.Types.Events.IEventPublisher eventPublisher) : base(eventPublisher) { }

    protected override Velbebex.Services.Dialogs.Result PlatformSpecificShowModal(ViewModelBase viewModel)
    {
        var response = GtkDialogResult.GtkResponseNone;
        var dialog = CreateDialog(viewModel);
        // A null view means the message had already finished or progress had already reached 1, so
        // nothing is shown and the call counts as affirmative.
        if (dialog == null)
        {
            return Velbebex.Services.Dialogs.Result.Affirmative;
        }

        // IDialogRunner is tested first, so a view that also implements a file or folder interface
        // is run as a plain dialog; a view matching none leaves GtkResponseNone, which ToResult
        // turns into Unspecified.
        switch (dialog)
        {
            case IDialogRunner view:
                response = ShowGtkDialog(viewModel, view);
                break;
            case IFileDialog fileDialog:
                response = ShowFileDialog(fileDialog);
                break;
            case IFolderDialog folderDialog:
                response = ShowFolderDialog(folderDialog);
                break;
        }

        return response.ToResult();
    }

    private object CreateDialog(ViewModelBase viewModel)
    {
        return Synchronizer.InvokeOnMainThreadAsync(
            () =>
        {
            // Checked on the main thread just before the view is created; a ProgressViewModel
            // whose Current is 1 or more, for example 1.0, is treated as done.
            if (viewModel is MessageViewModelBase pvm
                && (pvm.HasFinished || pvm is ProgressViewModel { Current: >= 1 }))
            {
                return null;
            }
            return ViewLocator.CreateView(viewModel.GetType(), viewModel, ViewLocator.MainView);
        }).Result;
    }

    private GtkDialogResult ShowGtkDialog(ViewModelBase viewModel, IDialogRunner view)
    {
        // The view model may have been disposed or finished between creation and showing; then the
        // view is disposed on the main thread without being run.
        if (viewModel.IsDisposed || viewModel is MessageViewModelBase mvm && mvm.HasFinished)
        {
            return Synchronizer.InvokeOnMainThreadAsync(() =>
            {
                view?.Dispose();
                return GtkDialogResult.GtkResponseNone;
            }).Result;
        }
        return RunGtkDialog(view);
    }

    private GtkDialogResult RunGtkDialog(IDialogRunner view) => Synchronizer.InvokeOnMainThreadAsync(
        () =>
    {
        if (view == null)
        {
            return GtkDialogResult.GtkResponseNone;
        }
        // Run blocks in a nested GTK loop until the dialog responds; the view is disposed before
        // the int response is cast to GtkResponse.
        var result = view.Run();
        view.Dispose();
        return (GtkDialogResult)result;
    }).Result;

    private GtkDialogResult ShowFileDialog(IFileDialog fileDialog)
    {
        return Synchronizer.InvokeOnMainThreadAsync(() =>
        {
            var result = fileDialog.ShowDialog(ViewLocator.MainView);
            // File dialogs report OK as GtkResponseOk and folder dialogs as GtkResponseAccept;
            // both map to Affirmative, and anything else becomes Cancel and so Negative.
            return result == DialogResults.OK ? GtkDialogResult.GtkResponseOk : GtkDialogResult.GtkResponseCancel;
        }).Result;
    }

    private GtkDialogResult ShowFolderDialog(IFolderDialog folderDialog)
    {
        return Synchronizer.InvokeOnMainThreadAsync(() =>
        {
            var result = folderDialog.ShowDialog(ViewLocator.MainView as Window);
            return result == DialogResults.OK ? GtkDialogResult.GtkResponseAccept : GtkDialogResult.GtkResponseCancel;
        }).Result;
    }

    protected override void PlatformSpecificShow(ViewModelBase viewModel)
    {
        // Early exit when a window for this view-model type is already registered; the TryAdd
        // below settles races between calls that both pass this check.
        if (WindowDict.Any(kvp => kvp.Key == viewModel.GetType()))
        {
            return;
        }
        Synchronizer.InvokeOnMainThread(() =>
        {
            var view = ViewLocator.CreateView(viewModel.GetType(), viewModel, ViewLocator.MainView);
            if (view is not Window window)
            {
                return;
            }

            // Only the call that wins the key keeps its window; on destroy the handler removes the
            // entry, disposes the view model and unhooks itself, so a later Show for the same type
            // opens a new window.
            if (WindowDict.TryAdd(viewModel.GetType(), window))
            {
                EventHandler onDestroyed = null;
                onDestroyed = (_, _) =>
                {
                    WindowDict.TryRemove(viewModel.GetType(), out var v);
                    viewModel.Dispose();
                    window.Destroyed -= onDestroyed;
                };
                window.Destroyed += onDestroyed;
                window.Show();
            }
            else
            {
                // A window for this type was registered in between, so the duplicate window and
                // its view model are disposed instead of shown.
                window.Dispose();
                viewModel.Dispose();
            }
        });
    }

    /// <summary>
    /// Static, so the one-window-per-type rule spans every instance of the service; keys are
    /// view-model types.
    /// </summary>
    private static readonly ConcurrentDictionary<Type, Window> WindowDict = new ();
}
#endregion
