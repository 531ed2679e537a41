/*
 * Runs the publishing service against a live FTP server that the constructor starts for each test,
 * with the user options pointed at it. The constructor also fills the html folder and the main
 * archive with known content. Publish starts the asynchronous upload, records progress messages,
 * and blocks until the completed event or one minute passes. Dispose stops the server after each
 * test.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Threading;
using StructureMap;
using Xunit;
using ZentaRen.HeadCounter.Data;
using ZentaRen.HeadCounter.Data.Interfaces;
using ZentaRen.HeadCounter.Services;

namespace HeadCounter.Tests
{
    // Publishing against a real FTP server: Debian's python3-pyftpdlib on a loopback port.
    public class PublishingTests : HeadCounterTest, IDisposable
    {
        /// <summary>
        /// A folder unique to each test instance keeps one test's uploads out of another's checks.
        /// </summary>
        private readonly string _serverFolder = Path.Combine(WorkFolder, "ftp-" + Guid.NewGuid().ToString("N"));
        private readonly Process _server;
        private readonly List<string> _progress = new List<string>();
        private RunWorkerCompletedEventArgs _completed;

        public PublishingTests()
        {
            Directory.CreateDirectory(Path.Combine(_serverFolder, "site"));
            // Binding to port 0 lets the system choose a free port. The port is read back and the
            // listener closed, so the server can take it.
            var listener = new TcpListener(IPAddress.Loopback, 0);
            listener.Start();
            var port = ((IPEndPoint)listener.LocalEndpoint).Port;
            listener.Stop();

            // The server takes the same user name and password as the options below, uses the test
            // folder as its root, and allows writes through -w.
            _server = Process.Start(new ProcessStartInfo("/usr/bin/python3",
                "-m pyftpdlib -i 127.0.0.1 -p " + port + " -u raidleader -P secret -d " + _serverFolder + " -w")
                { RedirectStandardError = true });
            // Standard error is redirected and read in the background, so the server's log output
            // does not fill the pipe.
            _server.BeginErrorReadLine();
            WaitForPort(port);

            var userOptions = ObjectFactory.GetInstance<IUserOptions>();
            userOptions.FTPDomain = "127.0.0.1:" + port;
            userOptions.FTPPath = "/site";
            userOptions.FTPUserName = "raidleader";
            userOptions.FTPPassword = "secret";

            // Clearing the html folder leaves only the two pages written next, so the upload
            // comparison knows exactly what should arrive.
            Directory.GetFiles(Constants.HtmlDirectory).ToList().ForEach(File.Delete);
            File.WriteAllText(Path.Combine(Constants.HtmlDirectory, "att6.html"), "<html>six weeks</html>");
            File.WriteAllBytes(Path.Combine(Constants.HtmlDirectory, "priority.html"), new byte[] { 0, 1, 2, 255, 13, 10 });
            // The archive gets 3000 generated bytes, each i*7 truncated to a byte: 0, 7, 14 and so
            // on, wrapping past 255.
            File.WriteAllBytes(Constants.MainArchivePathName, Enumerable.Range(0, 3000).Select(i => (byte)(i * 7)).ToArray());
        }

        private static void WaitForPort(int port)
        {
            // Tries for about ten seconds: up to 100 attempts with a 100 ms pause after each
            // refused connection. If the port never opens, the method returns quietly and the test
            // fails later.
            for (var i = 0; i < 100; i++)
            {
                try
                {
                    using (new TcpClient("127.0.0.1", port))
                        return;
                }
                catch (SocketException)
                {
                    Thread.Sleep(100);
                }
            }
        }

        public void Dispose()
        {
            _server.Kill();
            _server.WaitForExit();
        }

        private void Publish()
        {
            var publisher = ObjectFactory.GetInstance<IPublishingService>();
            var done = new ManualResetEventSlim();
            // UserState is cast to a string array, and its first element is recorded after the
            // percentage, giving entries such as "100 Upload Complete".
            publisher.PublishingServiceProgressChanged += (s, e) => { lock (_progress) _progress.Add(e.ProgressPercentage + " " + ((string[])e.UserState)[0]); };
            publisher.PublishingServiceCompleted += (s, e) => { _completed = e; done.Set(); };
            publisher.RunPublishingServiceAsync();
            // The one-minute timeout turns a hung upload into a failed assertion instead of a
            // stalled run.
            Assert.True(done.Wait(TimeSpan.FromSeconds(60)));
        }

        [Fact]
        public void PublishingUploadsThePagesAndTheDataArchive()
        {
            Publish();

            Assert.Null(_completed.Error);
            foreach (var file in new[] { "html/att6.html", "html/priority.html", Constants.MainArchivePathName })
                Assert.Equal(File.ReadAllBytes(file), File.ReadAllBytes(Path.Combine(_serverFolder, "site", Path.GetFileName(file))));
            // The last progress entry can be recorded after the completed event fires, so the test
            // polls up to 50 times at 50 ms before checking.
            for (var i = 0; i < 50 && !_progress.Contains("100 Upload Complete"); i++)
                Thread.Sleep(50);
            Assert.Contains("100 Upload Complete", _progress);
        }

        [Fact]
        public void AWrongPasswordIsReportedAndNothingIsUploaded()
        {
            ObjectFactory.GetInstance<IUserOptions>().FTPPassword = "wrong";

            Publish();

            // A rejected login is expected as a WebException whose message carries the FTP reply
            // code 530.
            var error = Assert.IsType<WebException>(_completed.Error);
            Assert.Contains("530", error.Message);
            Assert.Empty(Directory.GetFiles(Path.Combine(_serverFolder, "site")));
        }
    }
}
