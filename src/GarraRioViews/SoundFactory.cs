/*
 * Plays sounds only on Linux: AplaySound pipes a byte-array resource into the standard input of an
 * aplay child process and raises PlaybackCompleted when it exits. On other hosts SoundFactory
 * returns null, and the nested context classes hold the argument for the deferred creation
 * delegate.
 */
using Velbebex.Common.Interfaces;
using Velbebex.Common.Types;
using Platform = Velbebex.Common.Types.Platform;
using Velbebex.MVVM.IoC;
using Velbebex.MVVM.Resources;
using System;
using System.Diagnostics;
using System.IO;

namespace GarraRioViews;

internal sealed class AplaySound : ISound, IDisposable {
    private readonly byte[] soundData;

    private readonly Process process;

    private readonly Localizer localizer = VelbebexIoC.Default.Resolve<Localizer>(VelbebexIoC.DefaultInstanceName);

    private readonly object syncLock = new object();

    private readonly Velbebex.MVVM.Interfaces.ISynchronizer synchronizer = VelbebexIoC.Default.Resolve<Velbebex.MVVM.Interfaces.ISynchronizer>(VelbebexIoC.DefaultInstanceName);

    public AplaySound(string resourceName)
    {
        // If the resource is not a byte array, process stays null, and Play, Stop and Dispose then
        // do nothing.
        byte[] data = localizer.GetObject(resourceName) as byte[];

        if (data == null) {
            return;
        }

        this.process = new Process();
        soundData = data;

        this.process.StartInfo = new ProcessStartInfo("aplay") {
            RedirectStandardOutput = true, RedirectStandardError = true, RedirectStandardInput = true, UseShellExecute = false, CreateNoWindow = true
        };

        // Exited is raised only with EnableRaisingEvents set; its handler takes the same lock as
        // StopProcess.
        this.process.EnableRaisingEvents = true;
        this.process.Exited += new EventHandler(this.OnProcessExited);
    }

    private void OnProcessExited(object sender, EventArgs e)
    {
        lock (syncLock) {
            var handler = this.PlaybackCompleted;
            handler?.Invoke();
        }
    }

    private void StopProcess()
    {
        lock (syncLock) {
            if (this.process == null) {
                return;
            }

            // HasExited and Kill throw InvalidOperationException when no process was started, for
            // example when Stop is called before Play.
            try {
                if (!this.process.HasExited) {
                    this.process.Kill();
                }
            } catch (InvalidOperationException) {}
        }
    }

    public void Play()
    {
        // Playback runs on a background thread via the synchronizer, so Play returns at once.
        this.synchronizer.InvokeInBackground(new Action(this.PlayInBackground));
    }

    public void Stop()
    {
        this.StopProcess();
    }

    public event System.Action PlaybackCompleted;

    public void Dispose()
    {
        if (this.process == null) {
            return;
        }

        // Unsubscribing before the kill keeps the forced exit from raising PlaybackCompleted.
        this.process.Exited -= new EventHandler(this.OnProcessExited);
        this.StopProcess();
        this.process.Dispose();
    }

    private void PlayInBackground()
    {
        if (this.process == null) {
            return;
        }

        this.process.Start();

        try {
            // Closing standard input after the whole buffer ends aplay's input; an IOException
            // from a broken pipe is ignored.
            this.process.StandardInput.BaseStream.Write(soundData, 0, soundData.Length);
            this.process.StandardInput.BaseStream.Close();
        } catch (IOException) {}
    }
}

internal sealed class SoundFactory : ISoundFactory {
    public ISound CreateFromFile(string filePath)
    {
        return SoundFactory.CreateOnLinux(new Func<ISound>(new FileSoundContext() {
            filePath = filePath
        }.CreateSound));
    }

    public ISound CreateFromResource(string resourceName)
    {
        return SoundFactory.CreateOnLinux(new Func<ISound>(new ResourceSoundContext() {
            resourceName = resourceName
        }.CreateSound));
    }

    private static ISound CreateOnLinux(Func<ISound> create)
    {
        // The OS check comes first, so on other hosts no player is constructed.
        return Platform.HostOS.HostOperatingSystem != Platform.HostOS.HostEnvironment.Linux ? null : create();
    }

    public SoundFactory()
    {
    }

    private sealed class FileSoundContext {
        public string filePath;

        public FileSoundContext()
        {
        }

        internal ISound CreateSound()
        {
            return new SoundFilePlayer(filePath);
        }
    }

    private sealed class ResourceSoundContext {
        public string resourceName;

        public ResourceSoundContext()
        {
        }

        internal ISound CreateSound()
        {
            return new AplaySound(resourceName);
        }
    }
}
