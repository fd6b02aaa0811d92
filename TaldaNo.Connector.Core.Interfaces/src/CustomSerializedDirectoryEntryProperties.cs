/*
 * Shared key names for extra properties placed on serialized directory entries. They are readonly
 * statics, so their values are fixed once the type is initialized.
 */
namespace TaldaNo.Connector.Core.Interfaces
{
    public static class CustomSerializedDirectoryEntryProperties
    {
        public static readonly string GroupObjectGuids = "_groups";
        public static readonly string GroupMembershipCompleteCustomProperty = "__magellan_custom_prop_ad_proxy_group_membership_complete__";
    }
}
