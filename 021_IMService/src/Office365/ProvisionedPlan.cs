/*
 * Holds one provisioned-plan entry for DataContract serialization, with each string field bound to
 * the member name in its attribute.
 */
using System.Runtime.Serialization;

namespace IMService.Office365
{
    [DataContract]
    struct ProvisionedPlan
    {
        [DataMember(Name = "capabilityStatus")]
        public string capabilityStatus;

        [DataMember(Name = "provisioningStatus")]
        public string provisioningStatus;

        [DataMember(Name = "service")]
        public string service;
    }
}
