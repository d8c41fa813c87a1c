namespace GarraRioViews;

using System;
using System.Diagnostics;
using System.IO;
using Velbebex.Common.Interfaces;

/// <summary>
/// Provides audio playback functionality using the Linux <c>aplay</c> utility.
/// </summary>
/// <remarks>
/// The <see cref="SoundFilePlayer"/> class plays a specified WAV file asynchronously and raises an event when playback completes.
/// It leverages <see cref="Process"/> to invoke <c>aplay</c>, redirecting output and allowing C#-based event handling.
/// </remarks>
internal sealed class SoundFilePlayer : ISound
{
    private readonly Process aplayProcess;

    /// <summary>
    /// Initializes a new instance of the <see cref="SoundFilePlayer"/> class for playing a specified WAV file.
    /// </summary>
    /// <param name="filePath">The path to the WAV file to be played.</param>
    public SoundFilePlayer(string filePath)
    {
        this.aplayProcess = new ();
        // The path is resolved now, so a relative path is taken from the working directory at
        // construction time, not at play time.
        string filePathFull = Path.GetFullPath(filePath);

        this.aplayProcess.StartInfo = new ("aplay")
        {
            Arguments = "-q \"" + filePathFull.Replace("\"", "\\\"") + "\"",
            RedirectStandardOutput = true,
            RedirectStandardError = true,
            RedirectStandardInput = true,
            UseShellExecute = false,
            CreateNoWindow = true
        };

        // Without this, Process never raises Exited and PlaybackCompleted never fires.
        this.aplayProcess.EnableRaisingEvents = true;

        this.aplayProcess.Exited += this.OnPlaybackExited;
    }

    /// <summary>
    /// Starts playback of the WAV file by invoking the <c>aplay</c> utility.
    /// </summary>
    public void Play() => this.aplayProcess.Start();

    /// <summary>
    /// Handles the process exit event and triggers the <see cref="PlaybackCompleted"/> event.
    /// </summary>
    /// <param name="sender">The source of the event.</param>
    /// <param name="e">Event arguments.</param>
    private void OnPlaybackExited(object sender, EventArgs e) => this.PlaybackCompleted?.Invoke();

    /// <summary>
    /// Stops playback if the process is running.
    /// </summary>
    public void Stop()
    {
        try
        {
            // HasExited throws InvalidOperationException when the process was never started; the
            // catch makes Stop before Play do nothing.
            if (!this.aplayProcess.HasExited)
            {
                // Killing the process still raises Exited, so PlaybackCompleted fires on a stop as
                // well as on normal completion.
                this.aplayProcess.Kill();
            }
        }
        catch (InvalidOperationException)
        {
        }
    }

    /// <summary>
    /// Releases all resources used by the <see cref="SoundFilePlayer"/> instance.
    /// </summary>
    public void Dispose()
    {
        // The handler is removed first so disposal cannot raise PlaybackCompleted on a player
        // being torn down.
        this.aplayProcess.Exited -= this.OnPlaybackExited;
        this.aplayProcess.Dispose();
    }

    /// <inheritdoc />
    public event Action PlaybackCompleted;
}
