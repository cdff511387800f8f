/*
 * Runs the License screen's graph against the in-memory database: each test creates
 * CWLicensingMaint through PXGraph.CreateInstance, inserts rows through its Licensing view and
 * presses Save where it needs saved data. Find and SetStatus are also used by
 * LicensingWebserviceTests to build active rows. The tests cover the defaults a saved row is read
 * back with, the rule of one active row per product, CheckLicense on a row that is not active, and
 * the date conversion of LastChecked.
 */
using System;
using PX.Data;
using Xunit;

// The database and the webservice's address are the process's own: the tests run one at a time.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace TelsaVo.Tests
{
    /// <summary>
    /// The License screen, through CWLicensingMaint as Acumatica creates it.
    /// </summary>
    public class LicenseScreenTests
    {
        /// <summary>
        /// Licensing.Select lays the graph's unsaved rows over the saved ones, so rows that were
        /// only inserted are found too; null when no ProductID matches.
        /// </summary>
        internal static CWLicensing Find(CWLicensingMaint graph, string productID)
        {
            foreach (CWLicensing row in graph.Licensing.Select())
            {
                if (row.ProductID == productID) return row;
            }
            return null;
        }

        /// <summary>
        /// The change goes through a copy and Update so that the graph's CurrentStatus verifying
        /// handler runs and can replace the value; the row returned holds what the handler kept.
        /// </summary>
        internal static CWLicensing SetStatus(CWLicensingMaint graph, string productID, int status)
        {
            CWLicensing copy = (CWLicensing)graph.Licensing.Cache.CreateCopy(Find(graph, productID));
            copy.CurrentStatus = status;
            return graph.Licensing.Update(copy);
        }

        [Fact]
        public void SavedRecordIsReadBackWithItsDefaults()
        {
            CWLicensingMaint graph = PXGraph.CreateInstance<CWLicensingMaint>();
            graph.Licensing.Insert(new CWLicensing { ProductID = "SAVED-PRODUCT" });
            graph.Actions.PressSave();

            // A fresh graph has no cached rows, so these values come from the database.
            CWLicensing saved = Find(PXGraph.CreateInstance<CWLicensingMaint>(), "SAVED-PRODUCT");
            Assert.Equal("", saved.CustomerCode);
            Assert.Equal(0, saved.CurrentStatus);
            Assert.Equal(0, saved.LastChecked);
            Assert.Equal(0, saved.ServerDownChecked);
        }

        [Fact]
        public void OneActiveLicensePerProduct()
        {
            CWLicensingMaint graph = PXGraph.CreateInstance<CWLicensingMaint>();
            foreach (string productID in new[] { "RULEPRD-A", "RULEPRD-B", "OTHERPR-C" })
            {
                graph.Licensing.Insert(new CWLicensing { ProductID = productID });
            }

            Assert.Equal(1, SetStatus(graph, "RULEPRD-A", 1).CurrentStatus);
            // RULEPRD-A is already active, and the handler is expected to keep RULEPRD-B at 0 as
            // the same product.
            Assert.Equal(0, SetStatus(graph, "RULEPRD-B", 1).CurrentStatus);
            // OTHERPR-C is expected to count as a different product, so it can be active alongside
            // RULEPRD-A.
            Assert.Equal(1, SetStatus(graph, "OTHERPR-C", 1).CurrentStatus);
        }

        [Fact]
        public void CheckLicenseRefusesProductWithNoActiveRow()
        {
            CWLicensingMaint graph = PXGraph.CreateInstance<CWLicensingMaint>();
            graph.Licensing.Insert(new CWLicensing { ProductID = "INACTIVE-PRODUCT" });
            graph.Actions.PressSave();

            // The row is saved with its default CurrentStatus of 0, which CheckLicense must
            // refuse.
            Assert.False(CWLicensingMaint.CheckLicense(graph, "INACTIVE-PRODUCT"));
        }

        [Fact]
        public void LastCheckedNumberGivesBackItsDate()
        {
            DateTime date = new DateTime(2026, 12, 11, 15, 30, 0);

            // Only the day survives the round trip, so the time of day is dropped: the result is
            // compared with date.Date.
            Assert.Equal(date.Date, CWLicensingMaint.GetDateFromLastChecked(CWLicensingMaint.GetLastCheckedFromDate(date)));
        }
    }
}
