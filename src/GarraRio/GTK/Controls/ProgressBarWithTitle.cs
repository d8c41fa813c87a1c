/*
 * Grid with a localized title label above a progress bar. Maximum and Progress are stored as
 * integers and turned into the bar's fraction on each change. The title follows a resource id
 * through a localization binding that is replaced whenever the id changes.
 */
using System;
using System.Reactive.Disposables;
using Gtk;
using Velbebex.MVVM.GTK;

namespace GarraRio.GTK.Controls
{
    public class ProgressBarWithTitle : Grid
    {
        private readonly CompositeDisposable disposables = new CompositeDisposable();
        private string titleResourceId;
        private IDisposable resourceSubscription;
        private int maximum;
        private int progress;
        private readonly Label titleLabel;
        private readonly VelbebexProgressBar progressBar;

        public ProgressBarWithTitle()
        {
            // Starts at 0 of 100; the bar is not updated until one of these values changes.
            progress = 0;
            maximum = 100;
            titleLabel = new Label
                         {
                             Xalign = 0,
                         };

            progressBar = new VelbebexProgressBar
                          {
                              Hexpand = true,
                              Halign = Align.Fill,
                          };

            disposables.Add(titleLabel);
            disposables.Add(progressBar);

            // Title in row 0 and bar in row 1, each one cell wide.
            Attach(titleLabel, 0, 0, 1, 1);
            Attach(progressBar, 0, 1, 1, 1);
        }

        public int Maximum
        {
            get
            {
                return maximum;
            }

            set
            {
                // Equal values return early, so the fraction is recomputed only on a real change.
                if (maximum == value)
                {
                    return;
                }

                maximum = value;
                UpdateProgress();
            }
        }

        public int Progress
        {
            get
            {
                return progress;
            }

            set
            {
                if (progress == value)
                {
                    return;
                }

                progress = value;
                UpdateProgress();
            }
        }

        public string TitleResourceId
        {
            get
            {
                return titleResourceId;
            }

            set
            {
                if (titleResourceId == value)
                {
                    return;
                }

                titleResourceId = value;
                // The previous binding is disposed before the label is bound to the new id, so
                // only one binding updates the label.
                resourceSubscription?.Dispose();
                resourceSubscription = titleLabel.Localize(titleResourceId, false);
            }
        }

        private void UpdateProgress()
        {
            // Uses double division: progress 25 of maximum 200 gives 0.125. Values are not
            // clamped, and a maximum of 0 gives infinity or NaN rather than an exception.
            var fraction = (double)progress / maximum;
            progressBar.Fraction = fraction;
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                disposables.Dispose();
                // The title binding lives outside the collection, so it is disposed here
                // separately.
                resourceSubscription?.Dispose();
            }

            base.Dispose(disposing);
        }
    }
}
