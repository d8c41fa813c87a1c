using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Threading;
using Velbebex.Common.Types.Tracer;
using Velbebex.Interfaces.Application;
using Velbebex.Services.FeatureFlagging;

namespace Velbebex.Interop.Common.SingleApplicationInstanceHandling
{
    /// <summary>
    /// Keeps one running instance of the program per user. The first instance listens on a
    /// loopback socket whose port it writes to a file in the user's temp folder; a later launch
    /// connects, hands over its arguments and exits, and the first instance raises
    /// <see cref="NewInstanceStarted"/> with them (on a background thread).
    /// </summary>
    public sealed class SingleApplicationInstanceHandler : IDisposable
    {
        private const string Greeting = "GarraRio-SingleInstance/1";
        private const string Acknowledgement = "OK";
        private static readonly TimeSpan ConnectTimeout = TimeSpan.FromSeconds(2);
        private static bool? _singleInstanceLimitActive;

        private readonly string _portFile;
        private TcpListener _listener;
        private Thread _acceptThread;
        private volatile bool _stopping;

        public SingleApplicationInstanceHandler()
            : this("GarraRio", null)
        {
        }

        /// <param name="applicationId">Instances with the same id share one running instance.</param>
        /// <param name="folder">Where the port file is kept; the user's temp folder when null.</param>
        public SingleApplicationInstanceHandler(string applicationId, string folder)
        {
            var directory = folder ?? Path.Combine(Path.GetTempPath(), applicationId + "-" + Environment.UserName);
            _portFile = Path.Combine(directory, applicationId + ".instance");
        }

        /// <summary>Raised in the running instance when a later launch hands over its arguments.</summary>
        public event EventHandler<StartUpEventArgs> NewInstanceStarted;

        /// <summary>
        /// Whether a later launch must hand over to the running instance. Read from the feature flag
        /// "SingleInstanceLimitActive" (on by default) unless set.
        /// </summary>
        public static bool SingleInstanceLimitActive
        {
            get => _singleInstanceLimitActive ?? FeatureFlag.IsEnabled("SingleInstanceLimitActive", true);
            set => _singleInstanceLimitActive = value;
        }

        /// <summary>True while this handler is the listening (first) instance.</summary>
        public bool IsListening => _listener != null;

        /// <summary>True when another instance is running and answering.</summary>
        public bool HasExistingInstance()
        {
            if (IsListening)
            {
                return false;
            }

            return TrySend(null);
        }

        /// <summary>
        /// Hands <paramref name="args"/> to a running instance and returns false, or, with none
        /// running, becomes the running instance and returns true.
        /// </summary>
        public bool Start(string[] args)
        {
            if (IsListening)
            {
                return true;
            }

            if (TrySend(args ?? new string[0]))
            {
                return false;
            }

            Listen();
            return true;
        }

        /// <summary>Stops listening and removes the port file.</summary>
        public void Dispose()
        {
            _stopping = true;
            var listener = _listener;
            _listener = null;
            if (listener == null)
            {
                return;
            }

            listener.Stop();
            try
            {
                if (File.Exists(_portFile) && File.ReadAllText(_portFile).Trim() == ((IPEndPoint)listener.LocalEndpoint).Port.ToString())
                {
                    File.Delete(_portFile);
                }
            }
            catch (IOException)
            {
            }
            catch (UnauthorizedAccessException)
            {
            }
        }

        private void Listen()
        {
            _listener = new TcpListener(IPAddress.Loopback, 0);
            _listener.Start();
            var port = ((IPEndPoint)_listener.LocalEndpoint).Port;
            try
            {
                Directory.CreateDirectory(Path.GetDirectoryName(_portFile));
                File.WriteAllText(_portFile, port.ToString());
            }
            catch (Exception e) when (e is IOException || e is UnauthorizedAccessException)
            {
                ReactiveTracer.WriteLine(TraceLevel.Warning, "Instance port file not written: " + e.Message, "SingleInstance");
            }

            _acceptThread = new Thread(AcceptLoop) { IsBackground = true, Name = "SingleInstanceListener" };
            _acceptThread.Start(_listener);
        }

        private void AcceptLoop(object state)
        {
            var listener = (TcpListener)state;
            while (!_stopping)
            {
                TcpClient client;
                try
                {
                    client = listener.AcceptTcpClient();
                }
                catch (SocketException)
                {
                    return;
                }
                catch (ObjectDisposedException)
                {
                    return;
                }
                catch (InvalidOperationException)
                {
                    return;
                }

                try
                {
                    var args = Receive(client);
                    if (args != null)
                    {
                        NewInstanceStarted?.Invoke(this, new StartUpEventArgs(args));
                    }
                }
                catch (Exception e) when (e is IOException || e is SocketException || e is FormatException)
                {
                    ReactiveTracer.WriteLine(TraceLevel.Warning, "Hand-over from a new instance failed: " + e.Message, "SingleInstance");
                }
                finally
                {
                    client.Close();
                }
            }
        }

        /// <summary>
        /// Reads the greeting, answers, then reads "ARGS n" and n lines (each argument with
        /// backslash and newline escaped). A probe (HasExistingInstance) sends "PING" instead and
        /// gives null.
        /// </summary>
        private static string[] Receive(TcpClient client)
        {
            client.ReceiveTimeout = 5000;
            var stream = client.GetStream();
            var reader = new StreamReader(stream, new UTF8Encoding(false));
            var writer = new StreamWriter(stream, new UTF8Encoding(false)) { AutoFlush = true, NewLine = "\n" };
            if (reader.ReadLine() != Greeting)
            {
                return null;
            }

            writer.WriteLine(Acknowledgement);
            var command = reader.ReadLine();
            if (command == null || !command.StartsWith("ARGS ", StringComparison.Ordinal))
            {
                return null;
            }

            var count = int.Parse(command.Substring(5));
            var args = new List<string>();
            for (var i = 0; i < count; i++)
            {
                var line = reader.ReadLine() ?? throw new IOException("Arguments cut short.");
                args.Add(Unescape(line));
            }

            writer.WriteLine(Acknowledgement);
            return args.ToArray();
        }

        /// <summary>Connects to the running instance; sends args, or only probes when args is null.</summary>
        private bool TrySend(string[] args)
        {
            int port;
            try
            {
                if (!File.Exists(_portFile) || !int.TryParse(File.ReadAllText(_portFile).Trim(), out port))
                {
                    return false;
                }
            }
            catch (Exception e) when (e is IOException || e is UnauthorizedAccessException)
            {
                return false;
            }

            try
            {
                using (var client = new TcpClient())
                {
                    var connect = client.BeginConnect(IPAddress.Loopback, port, null, null);
                    if (!connect.AsyncWaitHandle.WaitOne(ConnectTimeout) || !client.Connected)
                    {
                        return false;
                    }

                    client.EndConnect(connect);
                    client.ReceiveTimeout = (int)ConnectTimeout.TotalMilliseconds;
                    var stream = client.GetStream();
                    var reader = new StreamReader(stream, new UTF8Encoding(false));
                    var writer = new StreamWriter(stream, new UTF8Encoding(false)) { AutoFlush = true, NewLine = "\n" };
                    writer.WriteLine(Greeting);
                    if (reader.ReadLine() != Acknowledgement)
                    {
                        return false;
                    }

                    if (args == null)
                    {
                        writer.WriteLine("PING");
                        return true;
                    }

                    writer.WriteLine("ARGS " + args.Length);
                    foreach (var arg in args)
                    {
                        writer.WriteLine(Escape(arg ?? string.Empty));
                    }

                    return reader.ReadLine() == Acknowledgement;
                }
            }
            catch (Exception e) when (e is IOException || e is SocketException || e is ObjectDisposedException)
            {
                return false;
            }
        }

        private static string Escape(string text)
        {
            return text.Replace("\\", "\\\\").Replace("\n", "\\n").Replace("\r", "\\r");
        }

        private static string Unescape(string text)
        {
            var builder = new StringBuilder(text.Length);
            for (var i = 0; i < text.Length; i++)
            {
                if (text[i] == '\\' && i + 1 < text.Length)
                {
                    i++;
                    builder.Append(text[i] == 'n' ? '\n' : text[i] == 'r' ? '\r' : text[i]);
                }
                else
                {
                    builder.Append(text[i]);
                }
            }

            return builder.ToString();
        }
    }
}
