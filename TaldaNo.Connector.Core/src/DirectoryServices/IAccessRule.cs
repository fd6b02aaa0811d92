/*
 * Read-only view of one access rule: the trustee SID, allow or deny, which rights, the scope, and
 * the class and attribute it targets.
 */
using System.Security.Principal;

namespace TaldaNo.Connector.Core.DirectoryServices
{
    public interface IAccessRule
    {
        #region Properties

        Access Access { get; }

        AccessType AccessType { get; }

        ClassType ApplyToClass { get; }

        AttributeType Attribute { get; }

        ClassType ChildClass { get; }

        AccessScope Scope { get; }

        SecurityIdentifier Trustee { get; }

        #endregion Properties
    }
}
