using System;
using System.DirectoryServices;
using System.Security.AccessControl;
using System.Security.Principal;

namespace TaldaNo.Connector.Core.DirectoryServices
{
    /// <summary>
    /// Wraps one ActiveDirectoryAccessRule read-only; every member reads from that single rule, and
    /// equality and hashing are delegated to it.
    /// </summary>
    internal class Ace : IAccessRule
    {
        private ActiveDirectoryAccessRule m_ace;
        private bool m_calculatedScope;
        private AccessScope m_scope;

        /// <summary>
        /// The Access value for the ACE
        /// </summary>
        public Access Access
        {
            get
            {
                // See http://msdn2.microsoft.com/en-us/library/ms678928.aspx ADS_RIGHTS_ENUM
                // and http://msdn2.microsoft.com/en-us/library/ms680017.aspx&pp=0 KEY_ACCESS ENUM
                Access access = Access.None;

                // GenericAll is translated to FullControl
                if ((this.m_ace.ActiveDirectoryRights & ActiveDirectoryRights.GenericAll) != ActiveDirectoryRights.GenericAll)
                {
                    // Read perms as 
                    // Active Directory generic flag:
                    if ((this.m_ace.ActiveDirectoryRights & ActiveDirectoryRights.GenericRead) == ActiveDirectoryRights.GenericRead)
                    {
                        access |= Access.ReadProperty;
                    }
                    // Active Directory directory service read flag:
                    if ((this.m_ace.ActiveDirectoryRights & ActiveDirectoryRights.ReadProperty) == ActiveDirectoryRights.ReadProperty)
                    {
                        access |= Access.ReadProperty;
                    }

                    // Write perms as 
                    // Active Directory generic write flag:
                    if ((this.m_ace.ActiveDirectoryRights & ActiveDirectoryRights.GenericWrite) == ActiveDirectoryRights.GenericWrite)
                    {
                        access |= Access.WriteProperty;
                    }
                    // Active Directory directory service write flag:
                    if ((this.m_ace.ActiveDirectoryRights & ActiveDirectoryRights.WriteProperty) == ActiveDirectoryRights.WriteProperty)
                    {
                        access |= Access.WriteProperty;
                    }
                    // Active Directory directory service validated write flag:
                    if ((this.m_ace.ActiveDirectoryRights & ActiveDirectoryRights.Self) == ActiveDirectoryRights.Self)
                    {
                        access |= Access.ValidatedWrite;
                    }
                    // PrincipalObject perms as 
                    // Active Directory directory service create child flag:
                    if ((this.m_ace.ActiveDirectoryRights & ActiveDirectoryRights.CreateChild) == ActiveDirectoryRights.CreateChild)
                    {
                        access |= Access.CreateChild;
                    }
                    // Active Directory directory service delete flag:
                    if ((this.m_ace.ActiveDirectoryRights & ActiveDirectoryRights.Delete) == ActiveDirectoryRights.Delete)
                    {
                        access |= Access.Delete;
                    }
                    // directory service delete child flag:
                    if ((this.m_ace.ActiveDirectoryRights & ActiveDirectoryRights.DeleteChild) == ActiveDirectoryRights.DeleteChild)
                    {
                        access |= Access.DeleteChild;
                    }
                    // Active Directory directory service delete tree check flag:
                    if ((this.m_ace.ActiveDirectoryRights & ActiveDirectoryRights.DeleteTree) == ActiveDirectoryRights.DeleteTree)
                    {
                        access |= Access.DeleteTree;
                    }
                    // Active Directory directory service control access flag:
                    if ((this.m_ace.ActiveDirectoryRights & ActiveDirectoryRights.ExtendedRight) == ActiveDirectoryRights.ExtendedRight)
                    {
                        // handle specific guids
                        if (this.m_ace.ObjectType.Equals(ExtendedRight.ChangePassword.Guid))
                            access |= Access.ChangePassword;
                        else if (this.m_ace.ObjectType.Equals(ExtendedRight.ReceiveAs.Guid))
                            access |= Access.ReceiveAs;
                        else if (this.m_ace.ObjectType.Equals(ExtendedRight.ResetPassword.Guid))
                            access |= Access.ResetPassword;
                        else if (this.m_ace.ObjectType.Equals(ExtendedRight.SendAs.Guid))
                            access |= Access.SendAs;
                        else if (!this.m_ace.ObjectType.Equals(Guid.Empty))
                        {
                            // unknown extended rights grant nothing
                        }
                        else
                            access |= (Access.ResetPassword |
                                      Access.ChangePassword |
                                      Access.SendAs |
                                      Access.ReceiveAs);
                    }
                    // Active Directory directory service write discretionary access control list (dacl) flag:
                    if ((this.m_ace.ActiveDirectoryRights & ActiveDirectoryRights.WriteDacl) == ActiveDirectoryRights.WriteDacl)
                    {
                        access |= Access.ModifyPermission;
                    }
                }
                else
                {
                    // Everything should be covered if the GenericAll bit is set
                    access |= Access.FullControl;
                }

                return access;
            }
        }

        public AccessControlType AccessControlType
        {
            get { return this.m_ace.AccessControlType; }
        }

        /// <summary>
        /// The AccessType value for the ACE
        /// </summary>
        public AccessType AccessType
        {
            get
            {
                AccessType accessType;

                if (this.m_ace.AccessControlType == AccessControlType.Deny)
                {
                    accessType = TaldaNo.Connector.Core.DirectoryServices.AccessType.Deny;
                }
                else
                {
                    accessType = TaldaNo.Connector.Core.DirectoryServices.AccessType.Allow;
                }

                return accessType;
            }
        }

        /// <summary>
        /// The ActiveDirectoryRights value for the ACE
        /// </summary>
        public ActiveDirectoryRights ActiveDirectoryRights
        {
            get { return this.m_ace.ActiveDirectoryRights; }
        }

        /// <summary>
        /// The ClassType value for the ACE
        /// </summary>
        public ClassType ApplyToClass
        {
            // A Guid.Empty InheritedObjectType is passed through as is, so the class returned for
            // it is whatever ClassType.Get gives for an empty guid.
            get { return ClassType.Get(m_ace.InheritedObjectType); }
        }

        /// <summary>
        /// The AttributeType for the ACE
        /// </summary>
        public AttributeType Attribute
        {
            get { return AttributeType.Get(this.m_ace.ObjectType); }
        }

        /// <summary>
        /// The ClassType value of the ACE
        /// </summary>
        public ClassType ChildClass
        {
            get { return TaldaNo.Connector.Core.DirectoryServices.ClassType.Get(this.m_ace.ObjectType); }
        }

        /// <summary>
        /// The IdentityReference for the ACE
        /// </summary>
        public IdentityReference IdentityReference
        {
            get { return this.m_ace.IdentityReference; }
        }

        public InheritanceFlags InheritanceFlags
        {
            get { return this.m_ace.InheritanceFlags; }
        }

        /// <summary>
        /// The ActiveDirectorySecurityInheritance value for the ACE
        /// </summary>
        public ActiveDirectorySecurityInheritance InheritanceType
        {
            get { return this.m_ace.InheritanceType; }
        }

        /// <summary>
        /// The InheritedObjectType value for the ACE
        /// </summary>
        public Guid InheritedObjectType
        {
            get { return this.m_ace.InheritedObjectType; }
        }

        public bool IsInherited
        {
            get { return this.m_ace.IsInherited; }
        }

        public ObjectAceFlags ObjectFlags
        {
            get { return this.m_ace.ObjectFlags; }
        }

        /// <summary>
        /// The ObjectType value of the ACE
        /// </summary>
        public Guid ObjectType
        {
            get { return this.m_ace.ObjectType; }
        }

        public PropagationFlags PropagationFlags
        {
            get { return this.m_ace.PropagationFlags; }
        }
        /// <summary>
        /// The AccessScope determines how the Ace applies
        /// </summary>
        public AccessScope Scope
        {
            get
            {
                // The scope is computed lazily on first read and cached for the life of the
                // instance.
                if (!m_calculatedScope)
                    CalculateScope();

                return m_scope;
            }
        }
        /// <summary>
        /// The identity that the ace references (a.k.a. the group or user with the access)
        /// </summary>
        public SecurityIdentifier Trustee
        {
            // Translate throws when the identity cannot be mapped to a SID, so reading Trustee can
            // fail where IdentityReference does not.
            get { return (SecurityIdentifier)this.m_ace.IdentityReference.Translate(typeof(SecurityIdentifier)); }
        }

        private Ace()
        {

        }

        /// <summary>
        /// Scope starts from InheritanceType and is then narrowed by the inheritance and
        /// propagation flags. For example, All with NoPropagateInherit gives Self and Child but not
        /// Descends, and All with InheritOnly gives Child and Descends but not Self.
        /// </summary>
        private void CalculateScope()
        {
            // The result is ORed into m_scope, so running this twice would only re-add the same
            // bits. The flag check just skips the work.
            if (m_calculatedScope)
                return;

            bool self = false;
            bool child = false;
            bool descendant = false;

            switch(InheritanceType)
            {
                case ActiveDirectorySecurityInheritance.None:
                    self = true;
                    break;
                case ActiveDirectorySecurityInheritance.All:
                    self = true;
                    child = true;
                    descendant = true;
                    break;
                case ActiveDirectorySecurityInheritance.Descendents:
                    child = true;
                    descendant = true;
                    break;
                case ActiveDirectorySecurityInheritance.SelfAndChildren:
                    self = true;
                    child = true;
                    break;
                case ActiveDirectorySecurityInheritance.Children:
                    child = true;
                    break;
            }

            // With no inheritance flags the rule cannot reach any child, whatever InheritanceType
            // said, so only Self can remain.
            if (InheritanceFlags != InheritanceFlags.None)
            {
                // NoPropagateInherit stops at the immediate children, which drops the descendant
                // reach.
                if ((int)(PropagationFlags & PropagationFlags.NoPropagateInherit) > 0)
                    descendant = false;

                // InheritOnly means the rule does not apply to the object carrying it.
                if ((int)(PropagationFlags & PropagationFlags.InheritOnly) > 0)
                    self = false;
            }
            else
            {
                child = false;
                descendant = false;
            }

            // m_scope starts as AccessScope.None from GetInstance, so these ORs build the scope
            // from nothing.
            m_scope |= self ? AccessScope.ThisObjectOnly : 0;
            m_scope |= child ? AccessScope.Children : 0;
            m_scope |= descendant ? AccessScope.DescendentsOfChildren : 0;

            m_calculatedScope = true;
        }

        public override bool Equals(object obj)
        {
            // Two Ace instances are equal when they wrap equal rules. Any other type falls back to
            // reference equality.
            if (obj is Ace)
                return this.m_ace.Equals(((Ace)obj).m_ace);
            else
                return base.Equals(obj);
        }

        public override int GetHashCode()
        {
            return this.m_ace.GetHashCode();
        }

        #region Internal methods
        /// <summary>
        /// Wraps an ActiveDirectoryAccessRule in an Ace (used by DirectoryObject to get a collection of Ace's for a specific directory object)
        /// </summary>
        /// <param name="ace"></param>
        /// <returns></returns>
        protected internal static Ace GetInstance(ActiveDirectoryAccessRule ace)
        {
            // The cached scope starts cleared so that the first read of Scope computes it from
            // this rule.
            return new Ace() { m_ace = ace, m_calculatedScope = false, m_scope = AccessScope.None };
        }

        #endregion

        #region Public methods
        /// <summary>
        /// Explicit cast to a ActiveDirectoryAcessRule object based on the Ace
        /// </summary>
        /// <param name="ace"></param>
        /// <returns></returns>
        public static explicit operator ActiveDirectoryAccessRule(Ace ace)
        {
            // Returns the wrapped rule itself rather than a new one.
            return ace.ToActiveDirectoryAccessRule();
        }
        /// <summary>
        /// Translates the Ace to an ActiveDirectoryAccessRule
        /// </summary>
        /// <returns></returns>
        public System.DirectoryServices.ActiveDirectoryAccessRule ToActiveDirectoryAccessRule()
        {
            return m_ace;
        }


        #endregion
    }
}
