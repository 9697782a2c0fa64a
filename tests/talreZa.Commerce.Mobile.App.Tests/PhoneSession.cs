/*
 * Starts the device app as its own dotnet process, points it at a given server and data folder
 * through environment variables, and drives it over standard input and output. Each command is one
 * line of input. The reply is every output line up to a lone ">" prompt and is kept as Screen.
 * Passing another session's DataDir starts the app again with that session's stored data.
 */
using System;
using System.Diagnostics;
using System.IO;
using System.Text;
using System.Threading.Tasks;
using Newtonsoft.Json.Linq;
using talreZa.Commerce.Server;

namespace talreZa.Commerce.Mobile.App.Tests
{
    // Runs the app on the device stand-in in its own process, against a server stand-in started here.
    public sealed class PhoneSession : IDisposable
    {
        private readonly Process _process;

        public PhoneSession(ServerHost server, string dataDir = null)
        {
            // A new unique folder is used unless the caller passes one to reuse.
            DataDir = dataDir ?? Path.Combine(Path.GetTempPath(), "talreza-tests", Guid.NewGuid().ToString("N"));
            var start = new ProcessStartInfo("dotnet", Path.Combine(AppContext.BaseDirectory, "Device.dll"))
            {
                RedirectStandardInput = true,
                RedirectStandardOutput = true,
                RedirectStandardError = true,
                UseShellExecute = false
            };
            start.Environment["TALREZA_API_URL"] = server.BaseUrl;
            start.Environment["TALREZA_DATA_DIR"] = DataDir;
            _process = Process.Start(start);
            // Standard error is read asynchronously with no handler, so its output is dropped and
            // cannot fill a buffer and block the app.
            _process.BeginErrorReadLine();
            // The startup output is read before any command, so Screen holds the first screen.
            Screen = Read();
        }

        public string DataDir { get; }

        public string Screen { get; private set; }

        public static ServerHost StartServer(Action<JObject> settings = null)
        {
            var server = ServerHost.Start();
            settings?.Invoke(server.Data.Settings);
            return server;
        }

        public string Do(string command)
        {
            _process.StandardInput.WriteLine(command);
            return Screen = Read();
        }

        private string Read()
        {
            var text = new StringBuilder();
            var read = Task.Run(() =>
            {
                string line;
                // Reading also stops at end of stream, so an app that has closed returns what it
                // printed last.
                while ((line = _process.StandardOutput.ReadLine()) != null && line != ">")
                {
                    text.AppendLine(line);
                }
            });
            // After 90 seconds without a prompt, the exception carries the partial output read so
            // far.
            if (!read.Wait(TimeSpan.FromSeconds(90)))
            {
                throw new TimeoutException("The device did not answer: " + text);
            }
            return text.ToString();
        }

        public void Dispose()
        {
            // Kill is called only while the process is running, because the app may already have
            // closed itself.
            if (!_process.HasExited)
            {
                _process.Kill();
            }
            _process.Dispose();
        }
    }
}
