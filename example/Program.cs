// The host's part, as Acumatica plays it: opens the License screen, enters a licence record for each
// product, saves it, presses Get License and Refresh License, prints the saved row, and then asks
// CWLicensingMaint.CheckLicense for each product, as the vendor's other add-ons do.
using System;
using PX.Data;
using TelsaVo;

public static class Program
{
    public static int Main(string[] args)
    {
        if (args.Length < 2)
        {
            Console.WriteLine("usage: dotnet run --project example -- CUSTOMER PRODUCT [PRODUCT...]");
            return 1;
        }
        CWLicensingMaint graph = PXGraph.CreateInstance<CWLicensingMaint>();
        for (int i = 1; i < args.Length; i++)
        {
            graph.Licensing.Insert(new CWLicensing { ProductID = args[i], CustomerCode = args[0] });
            graph.Actions.PressSave();
            graph.GetLicense.Press();
            graph.RefreshLicense.Press();
            CWLicensing row = PXSelectReadonly<CWLicensing, Where<CWLicensing.productID, Equal<Required<CWLicensing.productID>>>>.Select(graph, args[i])[0];
            Console.WriteLine($"ProductID={row.ProductID} CustomerCode={row.CustomerCode} LicenseKey={row.LicenseKey} CurrentStatus={row.CurrentStatus} LastChecked={row.LastChecked}");
        }
        for (int i = 1; i < args.Length; i++)
        {
            Console.WriteLine($"CheckLicense({args[i]}) = {CWLicensingMaint.CheckLicense(graph, args[i])}");
        }
        return 0;
    }
}
