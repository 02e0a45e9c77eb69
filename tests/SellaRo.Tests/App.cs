using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Threading;
using Xunit.Sdk;

namespace SellaRo.Tests
{
    /// <summary>
    /// The app on the device program, in a process of its own, as a user starts it from the README.
    /// </summary>
    public sealed class App : IDisposable
    {
        private readonly Process _process;
        private readonly BlockingCollection<string> _lines = new BlockingCollection<string>();

        public App(string data = null, string options = "")
        {
            Data = data ?? Directory.CreateTempSubdirectory("sellaro").FullName;
            var device = Path.Combine(AppContext.BaseDirectory, "Device.dll");
            _process = Process.Start(new ProcessStartInfo("dotnet", $"\"{device}\" --data={Data} {options}")
            {
                RedirectStandardInput = true,
                RedirectStandardOutput = true,
            });
            new Thread(() =>
            {
                string line;
                while ((line = _process.StandardOutput.ReadLine()) != null)
                    _lines.Add(line);
                _lines.CompleteAdding();
            }) { IsBackground = true }.Start();
        }

        public string Data { get; }

        public void Send(string action)
        {
            _process.StandardInput.WriteLine(action);
            _process.StandardInput.Flush();
        }

        /// <summary>Reads the output until a line holds the text; returns what it read, that line last.</summary>
        public List<string> Until(string text)
        {
            var read = new List<string>();
            var deadline = DateTime.UtcNow.AddSeconds(20);
            string line;
            while (_lines.TryTake(out line, Math.Max(0, (int)(deadline - DateTime.UtcNow).TotalMilliseconds)))
            {
                read.Add(line);
                if (line.Contains(text))
                    return read;
            }
            throw new XunitException($"no line with '{text}' after:\n" + string.Join("\n", read));
        }

        /// <summary>Starts the app and waits until it is up.</summary>
        public static App Started(string data = null, string options = "")
        {
            var app = new App(data, options);
            app.Until("connectionStatusChanged");
            return app;
        }

        /// <summary>The page reports the user logged in; returns once the app has taken it.</summary>
        public void LogIn()
        {
            Send("page onUserLoggedIn {\"callback\":\"loggedIn\"}");
            Until("js: loggedIn()");
        }

        /// <summary>Runs the action, then a toast: what the app printed in between.</summary>
        public List<string> After(string action)
        {
            Send(action);
            Send("page toastMessage {\"message\":\"mark\"}");
            return Until("toast: mark");
        }

        public void Dispose()
        {
            try { _process.Kill(); } catch (InvalidOperationException) { }
            _process.WaitForExit();
        }
    }
}
