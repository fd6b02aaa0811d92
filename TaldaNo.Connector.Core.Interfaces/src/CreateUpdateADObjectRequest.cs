/*
 * Describes directory create and update work as a serializable tree. A CreateUpdateADObjectRequest
 * holds container settings, credentials, a preview flag, report tags, options and a list of
 * CreateUpdateADObjectItem. Each item names a schema class and an action, and carries ADSearch
 * entries, ADObjectItemProperty values and GroupMember changes. Properties nest through Children,
 * and an item can embed a further request in UserDeprovisioning, so the structure is recursive.
 * Constructors pre-create the lists, so consumers can append without null checks unless something
 * later assigns null.
 */
using System.Collections.Generic;

namespace TaldaNo.Connector.Core.Interfaces
{
    [System.Serializable()]
    public class CreateUpdateADObjectRequest
    {
        public string ContainerType { get; set; }
        public string[] Actions { get; set; }
        /// <summary>
        /// Starts as an empty list, unlike CreateUpdateADObjectItems, which stays null until
        /// assigned.
        /// </summary>
        public List<string> ContainerNamePaths { get; set; } = new List<string>();
        /// <summary>
        /// Both a single path and the list above can be set, and nothing in this class keeps them
        /// consistent.
        /// </summary>
        public string ContainerNamePath { get; set; }
        public string ContainerDescription { get; set; }
        public bool ContainerProtect { get; set; }
        public string Username { get; set; }
        public string Password { get; set; }
        public string Domain { get; set; }
        public bool PreviewMode { get; set; } = false;
        public List<CreateUpdateADObjectItem> CreateUpdateADObjectItems { get; set; }
        public string JobReportID { get; set; }
        public string UpdateReportTag { get; set; }
        public ADProvOptions Options { get; set; }

    }

    [System.Serializable()]
    public class CreateUpdateADObjectItem
    {
        /// <summary>
        /// Creates all four lists empty but leaves UserDeprovisioning and the string fields null.
        /// </summary>
        public CreateUpdateADObjectItem()
        {
            this.ADSearches = new List<ADSearch>();
            this.ADObjectItemProperties = new List<ADObjectItemProperty>();
            this.GroupMembers = new List<GroupMember>();
            NamedSearches = new List<ADSearch>();
        }
        /// <summary>
        /// Reuses the request type, so an item can carry a whole nested request, including its own
        /// items.
        /// </summary>
        public CreateUpdateADObjectRequest UserDeprovisioning { get; set; }
        public string ContainerNamePath { get; set; }
        public string schemaClassName { get; set; }
        public string ObjectAction { get; set; }
        public List<ADSearch> ADSearches { get; set; }
        public List<ADSearch> NamedSearches { get; set; }
        public List<ADObjectItemProperty> ADObjectItemProperties { get; set; }
        public List<GroupMember> GroupMembers { get; set; }

    }

    /// <summary>
    /// Links a group id and a person id with a membership type string and a Remove flag.
    /// </summary>
    public class GroupMember
    {
        public string GroupId { get; set; }
        public string GroupMemberShipType { get; set; }
        public string PersonId { get; set; }
        public bool Remove { get; set; }
    }

    [System.Serializable()]
    public class ADObjectItemProperty
    {
        /// <summary>
        /// Starts with empty alternate, search and child lists; Children lets properties nest to
        /// any depth.
        /// </summary>
        public ADObjectItemProperty()
        {
            AlternateIfExists = new List<string>();
            Children = new List<ADObjectItemProperty>();
            Searches = new List<string>();
        }
        public string Name { get; set; }
        public string Value { get; set; }
        public string OriginalValue { get; set; }
        public string ValueType { get; set; }
        public string PropertyType { get; set; }
        public string[] Actions { get; set; }
        public List<string> AlternateIfExists { get; set; }
        public List<string> Searches { get; set; }
        public List<ADObjectItemProperty> Children { get; set; }
        public string Condition { get; set; }

    }

    [System.Serializable()]
    public class ADSearch
    {
        public string Name { get; set; }
        public string BaseSrchContainer { get; set; }
        public string[] SrchAttr { get; set; }
        public string SrchFilter { get; set; }
        /// <summary>
        /// Optional SourcePath giving a path plus a filter property and value; null unless
        /// assigned.
        /// </summary>
        public SourcePath Source { get; set; }
    }

    public class SourcePath
    {
        public string Path { get; set; }
        public string FilterProperty { get; set; }
        public string FilterValue { get; set; }
    }
}
