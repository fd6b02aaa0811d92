/*
 * Models cloud license subscriptions. ServicePlan describes one service, and ServiceStatus pairs
 * it with an integer provisioning status. O365LicencePlans is a status result for one SKU with
 * unit counts and those statuses, while RoleLicencePlans carries the same SKU identity with plain
 * service plans. Display names are computed on each read through Helper.O365LicenceSkuLookup.
 */
using System.Collections.Generic;

namespace TaldaNo.Connector.Core.Interfaces
{
    public class ServicePlan {
        public string ServiceName { get; set; }
        public string ServicePlanId { get; set; }
        public string ServiceType { get; set; }
        public string TargetClass { get; set; }
        public string DisplayName { get { return Helper.O365LicenceSkuLookup.GetFullnameFromSkuPartNumber(ServiceName); } }
    } 

    public class ServiceStatus {
        public int ProvisioningStatus { get; set; }
        public ServicePlan ServicePlan { get; set; } 
    }

    public class O365LicencePlans : StatusResult {
        public string AccountName { get; set; }
        public string AccountObjectId { get; set; }
        public string AccountSkuId { get; set; }
        public string SkuId { get; set; }
        public string SkuPartNumber { get; set; }
        public int ActiveUnits { get; set; }
        public int ConsumedUnits { get; set; }
        public int WarningUnits { get; set; }
        public string[] SubscriptionIds { get; set; }
        public string SkuDisplayName { get { return Helper.O365LicenceSkuLookup.GetFullnameFromSkuPartNumber(SkuPartNumber); } }
        /// <summary>
        /// Computed from the unit counts: ActiveUnits 25 and ConsumedUnits 20 give "5 of 25
        /// available". A consumed count above the active count makes the first number negative.
        /// </summary>
        public string SkuSummary { get { return (ActiveUnits - ConsumedUnits) + " of " + ActiveUnits + " available"; }}
        public List<ServiceStatus> ServiceStatus { get; set; }
    }

    public class RoleLicencePlans
    {
        public string AccountName { get; set; }
        public string AccountObjectId { get; set; }
        public string AccountSkuId { get; set; }
        public string SkuId { get; set; }
        public string SkuPartNumber { get; set; }
        public string[] SubscriptionIds { get; set; }
        public List<ServicePlan> ServicePlans { get; set; }
    }
}
