/*
 * Tests the updater's version lookup against a local Python server that serves a fixed program
 * list. The fixture writes the list to a temporary folder, picks a free loopback port, starts the
 * script, waits until it accepts connections, then makes it the default proxy for web requests.
 * xUnit builds the fixture once for the test class and disposes it afterwards, which kills the
 * process and deletes the folder.
 */
using System;
using System.Diagnostics;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Threading;
using Xunit;

namespace FFMpegI.Tests
{
    /// <summary>
    /// Runs stubs/update_server.py on a free loopback port with its own list file and makes it
    /// the proxy of every web request, so the address in CheckUpdate reaches it.
    /// </summary>
    public class UpdateServer : IDisposable
    {
        private readonly string folder;
        private readonly Process server;

        public UpdateServer()
        {
            folder = Path.Combine(Path.GetTempPath(), Path.GetRandomFileName());
            Directory.CreateDirectory(folder);
            string list = Path.Combine(folder, "dbaseversions.txt");
            File.WriteAllText(list, "VideoJoiner 2.1.0.3\nFFMpegI 1.0.0.1\nFFMpegIPortable 3.0.0.0\nSubtitleTool 0.9.4.12\nAudioKit beta\n");

            // Binding to port 0 lets the system choose a free port, and the listener stops at once
            // so the script can bind that port.
            TcpListener probe = new TcpListener(IPAddress.Loopback, 0);
            probe.Start();
            int port = ((IPEndPoint)probe.LocalEndpoint).Port;
            probe.Stop();

            ProcessStartInfo psi = new ProcessStartInfo("python3");
            psi.ArgumentList.Add(Path.Combine(AppContext.BaseDirectory, "update_server.py"));
            psi.ArgumentList.Add(port.ToString());
            psi.ArgumentList.Add(list);
            server = Process.Start(psi);

            // Polls every 100 ms: the first successful connection ends the loop, while an exited
            // process or a passed ten-second deadline fails the fixture.
            DateTime deadline = DateTime.Now.AddSeconds(10);
            while (true)
            {
                try
                {
                    using (TcpClient client = new TcpClient("127.0.0.1", port))
                    {
                        break;
                    }
                }
                catch (SocketException)
                {
                    if (server.HasExited || DateTime.Now > deadline)
                    {
                        throw new Exception("The update server stand-in did not start.");
                    }
                    Thread.Sleep(100);
                }
            }
            // The default proxy applies to the whole process, so the updater's requests reach the
            // local server whichever host their address names.
            WebRequest.DefaultWebProxy = new WebProxy("http://127.0.0.1:" + port);
        }

        public void Dispose()
        {
            server.Kill();
            // Waiting for exit ensures the process has ended before its list file is removed.
            server.WaitForExit();
            Directory.Delete(folder, true);
        }
    }

    public class CheckUpdateTests : IClassFixture<UpdateServer>
    {
        [Fact]
        public void ListedProgramGetsTheVersionOfItsOwnLine()
        {
            Assert.Equal("1.0.0.1", new Updater.CheckUpdate().getVersionByProgramName("FFMpegI"));
        }

        /// <summary>
        /// One name is absent from the list, and the other's line has no version number, so each is
        /// expected to throw.
        /// </summary>
        [Theory]
        [InlineData("Unlisted")]
        [InlineData("AudioKit")]
        public void NoVersionFoundThrows(string programName)
        {
            Assert.Throws<Exception>(() => new Updater.CheckUpdate().getVersionByProgramName(programName));
        }
    }
}
