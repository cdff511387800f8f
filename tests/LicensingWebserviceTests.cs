/*
 * Drives Get License, Refresh License and CheckLicense against the HTTP licence server from
 * LicensingServer.Program, which answers login and logout and returns an empty UserLicenses list.
 * xUnit builds one instance per test, so each test starts its own server on a free loopback port,
 * sets CW_LICENSING_URL to it and captures console output; Dispose undoes all three. SaveActive
 * saves a row with CurrentStatus 1 and Saved rereads it through a fresh graph. LastChecked and
 * ServerDownChecked hold day numbers from GetLastCheckedFromDate.
 */
using System;
using System.IO;
using System.Net;
using System.Net.Sockets;
using PX.Data;
using Xunit;

namespace TelsaVo.Tests
{
    /// <summary>
    /// Get License, Refresh License and CheckLicense against the licensing webservice's stand-in, which
    /// each test starts on a free loopback port and which refuses every licence.
    /// </summary>
    public class LicensingWebserviceTests : IDisposable
    {
        private readonly HttpListener _server;
        /// <summary>
        /// Kept so that Dispose can give the console back.
        /// </summary>
        private readonly TextWriter _stdout = Console.Out;
        /// <summary>
        /// Collects what Ask and SetWarning write, for the assertions on messages.
        /// </summary>
        private readonly StringWriter _console = new StringWriter();

        public LicensingWebserviceTests()
        {
            string url = "http://127.0.0.1:" + FreePort();
            _server = LicensingServer.Program.Start(url);
            // Process-wide, which is one reason the assembly runs its tests one at a time.
            Environment.SetEnvironmentVariable("CW_LICENSING_URL", url);
            Console.SetOut(_console);
        }

        public void Dispose()
        {
            Console.SetOut(_stdout);
            Environment.SetEnvironmentVariable("CW_LICENSING_URL", null);
            _server.Close();
        }

        /// <summary>
        /// Port 0 lets the system pick an unused port; the probe is stopped so the caller can bind
        /// it.
        /// </summary>
        private static int FreePort()
        {
            TcpListener probe = new TcpListener(IPAddress.Loopback, 0);
            probe.Start();
            int port = ((IPEndPoint)probe.LocalEndpoint).Port;
            probe.Stop();
            return port;
        }

        /// <summary>
        /// Enters the record on the screen, sets its Current Status to 1 and saves it.
        /// </summary>
        private static CWLicensingMaint SaveActive(CWLicensing row)
        {
            CWLicensingMaint graph = PXGraph.CreateInstance<CWLicensingMaint>();
            graph.Licensing.Insert(row);
            // Goes through Update, so the status passes the graph's verification before the row is
            // saved.
            LicenseScreenTests.SetStatus(graph, row.ProductID, 1);
            graph.Actions.PressSave();
            return graph;
        }

        private static CWLicensing Saved(string productID)
        {
            return LicenseScreenTests.Find(PXGraph.CreateInstance<CWLicensingMaint>(), productID);
        }

        /// <summary>
        /// DaysAgo(0) is today's number, DaysAgo(20) the number of twenty days before.
        /// </summary>
        private static int DaysAgo(int days) => CWLicensingMaint.GetLastCheckedFromDate(DateTime.Now.AddDays(-days));

        [Fact]
        public void GetLicenseIsRefusedAndClearsTheRecord()
        {
            CWLicensingMaint graph = SaveActive(new CWLicensing { ProductID = "GET-PRODUCT", CustomerCode = "ACME", LicenseKey = "OLDKEY", LastChecked = DaysAgo(1) });

            graph.GetLicense.Press();

            // Ask writes its title and message to the console, so the refusal is found in the
            // captured output.
            Assert.Contains("License not available.Contact Alvinix support at support@vendor.example.", _console.ToString());
            CWLicensing saved = Saved("GET-PRODUCT");
            // A refused Get License is expected to mark the row inactive and clear its key and
            // check day.
            Assert.Equal(-1, saved.CurrentStatus);
            Assert.Null(saved.LicenseKey);
            Assert.Equal(0, saved.LastChecked);
        }

        [Fact]
        public void RefreshLicenseIsRefused()
        {
            CWLicensingMaint graph = SaveActive(new CWLicensing { ProductID = "REFRESH-PRODUCT", CustomerCode = "ACME" });

            graph.RefreshLicense.Press();

            Assert.Contains("License is not valid.", _console.ToString());
            Assert.Equal(-1, Saved("REFRESH-PRODUCT").CurrentStatus);
        }

        [Fact]
        public void CheckLicenseAsksTheServerAfterTenDays()
        {
            // Twenty days is past the ten-day window, so CheckLicense is expected to ask the
            // server, which lists no licence.
            CWLicensingMaint graph = SaveActive(new CWLicensing { ProductID = "STALE-PRODUCT", CustomerCode = "ACME", LastChecked = DaysAgo(20) });

            Assert.False(CWLicensingMaint.CheckLicense(graph, "STALE-PRODUCT"));
        }

        [Fact]
        public void CheckLicenseGivesTenDaysGraceWhileTheServerIsDown()
        {
            // Nothing listens on this fresh port, so every request fails as if the server were
            // down; Dispose clears the variable.
            Environment.SetEnvironmentVariable("CW_LICENSING_URL", "http://127.0.0.1:" + FreePort());
            CWLicensingMaint graph = SaveActive(new CWLicensing { ProductID = "DOWN-PRODUCT", CustomerCode = "ACME", LastChecked = DaysAgo(20) });

            // The failed check is expected to pass during the grace period, marking today in
            // ServerDownChecked and logging a trace.
            Assert.True(CWLicensingMaint.CheckLicense(graph, "DOWN-PRODUCT"));
            CWLicensing marked = Saved("DOWN-PRODUCT");
            Assert.Equal(DaysAgo(0), marked.ServerDownChecked);
            Assert.NotEmpty(marked.ServerLogTrace);

            CWLicensing copy = (CWLicensing)graph.Licensing.Cache.CreateCopy(marked);
            // Eleven days back puts the down mark past the ten-day grace, and saving it makes
            // CheckLicense refuse.
            copy.ServerDownChecked = DaysAgo(11);
            graph.Licensing.Update(copy);
            graph.Actions.PressSave();
            Assert.False(CWLicensingMaint.CheckLicense(graph, "DOWN-PRODUCT"));
        }
    }
}
