/*
 * Plain field holder for the license that FindLicense builds from the service's reply; only
 * Customer, ProductID, InventoryID, LicenseType, the two plan dates, LicenseKey, InstanceCount and
 * MaxInstances are set there.
 */
using System;

namespace TelsaVo
{
    /// <summary>
    /// Licensing class from customer
    /// </summary>
    public class SYNERIOCustomerLicense
    {
        public string Customer;
        public string ProductID;
        public string InventoryID;
        public string LicenseType;
        public DateTime? CurrentPlanStartDate;
        public DateTime? CurrentPlanEndDate;
        public string LicenseKey;
        public string Status;
        public string EndUser;
        public string Reseller;
        public string Distributor;
        public string Project;
        public string ProjectTask;
        public string InstanceCount;
        public string MaxInstances;
    }
}
