using System.Diagnostics;
using System.Net.Sockets;
using Xunit;

namespace DTDR_Next.Tests
{
    /// <summary>
    /// Runs the unit stand-in (stubs/UnitServer, built with the tests) as a child process on
    /// 127.0.0.1:443 with the passwords below, for the tests of the "UnitServer" collection.
    /// Files sent to the unit land in StoreDir. Start() with another SD size restarts it, which
    /// keeps StoreDir's files and loses the rest of its state.
    /// </summary>
    public sealed class UnitServerFixture : IDisposable
    {
        public const string Address = "127.0.0.1";
        public const string OperatorPassword = "operator-pass";
        public const string AdminPassword = "admin-pass";
        public const string DeveloperPassword = "developer-pass";
        /// <summary>SD card size in KB that the stand-in starts with.</summary>
        public const long DefaultSdSize = 8000000;

        private Process? process;
        private long sdSize;

        public string StoreDir { get; } = Path.Combine(Path.GetTempPath(), "unitserver-tests-" + Guid.NewGuid().ToString("N"));

        public UnitServerFixture()
        {
            Directory.CreateDirectory(StoreDir);
            Start();
        }

        public bool IsRunning => process != null && !process.HasExited;

        /// <summary>Starts the stand-in with an SD card of sdSizeKb KB (0 = no card), unless it already runs with that size.</summary>
        public void Start(long sdSizeKb = DefaultSdSize)
        {
            if (IsRunning && sdSize == sdSizeKb)
            {
                return;
            }
            Stop();
            if (PortOpen())
            {
                throw new InvalidOperationException("Something else already listens on " + Address + ":443.");
            }

            var start = new ProcessStartInfo(Environment.GetEnvironmentVariable("DOTNET_HOST_PATH") ?? "dotnet")
            {
                UseShellExecute = false,
                RedirectStandardOutput = true,
                RedirectStandardError = true,
            };
            foreach (var arg in new[] { ServerDll(), "--urls", "https://" + Address + ":443",
                "--operator", OperatorPassword, "--admin", AdminPassword, "--developer", DeveloperPassword,
                "--sd-size", sdSizeKb.ToString(), "--store", StoreDir })
            {
                start.ArgumentList.Add(arg);
            }
            process = Process.Start(start)!;
            process.OutputDataReceived += (s, e) => { };
            process.ErrorDataReceived += (s, e) => { };
            process.BeginOutputReadLine();
            process.BeginErrorReadLine();
            sdSize = sdSizeKb;

            var until = DateTime.Now.AddSeconds(30);
            while (!PortOpen())
            {
                if (process.HasExited || DateTime.Now > until)
                {
                    Stop();
                    throw new InvalidOperationException("The unit stand-in did not start (port 443 needs root).");
                }
                Thread.Sleep(100);
            }
        }

        /// <summary>Stops the stand-in, as a unit that is switched off.</summary>
        public void Stop()
        {
            if (process != null)
            {
                if (!process.HasExited)
                {
                    process.Kill();
                    process.WaitForExit();
                }
                process.Dispose();
                process = null;
            }
        }

        public void Dispose()
        {
            Stop();
            Directory.Delete(StoreDir, true);
        }

        private static bool PortOpen()
        {
            try
            {
                using (var client = new TcpClient())
                {
                    client.Connect(Address, 443);
                    return true;
                }
            }
            catch (SocketException)
            {
                return false;
            }
        }

        private static string ServerDll()
        {
#if DEBUG
            const string configuration = "Debug";
#else
            const string configuration = "Release";
#endif
            var dir = new DirectoryInfo(AppContext.BaseDirectory);
            while (!Directory.Exists(Path.Combine(dir.FullName, "stubs", "UnitServer")))
            {
                dir = dir.Parent ?? throw new DirectoryNotFoundException("stubs/UnitServer not found above " + AppContext.BaseDirectory);
            }
            return Path.Combine(dir.FullName, "stubs", "UnitServer", "bin", configuration, "net10.0", "UnitServer.dll");
        }
    }

    [CollectionDefinition("UnitServer")]
    public class UnitServerCollection : ICollectionFixture<UnitServerFixture>
    {
    }
}
