/*
 * Defines a base for checking and editing the access entries of a directory object's security
 * descriptor. Derived classes supply the storage through the protected Internal* methods and the
 * binary get and set members. The public overloads turn optional schema types into an object GUID
 * and an inherited-object GUID, using Guid.Empty when an argument is null, and then delegate.
 * Overloads that take only a class or only a scope split the Access flags. Each extended right
 * goes with its own ExtendedRight GUID, and the ordinary rights go together with Guid.Empty. The
 * Sid overloads are obsolete wrappers that rebuild a SecurityIdentifier from the Sid's string form
 * and forward to the same logic.
 */
using System;
using System.Collections.Generic;
using System.Security.AccessControl;
using System.Security.Principal;

namespace TaldaNo.Connector.Core.DirectoryServices {
	public abstract class ObjectSecurity {
		/// <summary>
		/// These wrappers rely on Sid.ToString yielding text that the SecurityIdentifier string
		/// constructor accepts; that constructor throws on text it cannot parse.
		/// </summary>
		[Obsolete("Use SecurityIdentifier instead")]
		public bool AccessCheck(Access access, ClassType childClass, ClassType applyToClass, AccessScope scope, Sid sid) => AccessCheck(access, childClass, applyToClass, scope, new SecurityIdentifier(sid.ToString()));
		[Obsolete("Use SecurityIdentifier instead")]
		public bool AccessCheck(Access access, AttributeType attribute, ClassType applyToClass, AccessScope scope, Sid sid) => AccessCheck(access, attribute, applyToClass, scope, new SecurityIdentifier(sid.ToString()));
		[Obsolete("Use SecurityIdentifier instead")]
		public bool AccessCheck(Access access, ClassType applyToClass, AccessScope scope, Sid sid) => AccessCheck(access, applyToClass, scope, new SecurityIdentifier(sid.ToString()));
		[Obsolete("Use SecurityIdentifier instead")]
		public bool AccessCheck(Access access, AccessScope scope, Sid sid) => AccessCheck(access, scope, new SecurityIdentifier(sid.ToString()));
		/// <summary>
		/// childClass supplies the object GUID and applyToClass the inherited-object GUID, and
		/// either one left null becomes Guid.Empty, so the check is not narrowed on that side.
		/// </summary>
		public bool AccessCheck(Access access, ClassType childClass, ClassType applyToClass, AccessScope scope, SecurityIdentifier sid) {
			var objectType = childClass == null ? Guid.Empty : childClass.SchemaGuid;
			var inheritedObjectType = applyToClass == null ? Guid.Empty : applyToClass.SchemaGuid;
			return InternalAccessCheck(access, objectType, inheritedObjectType, scope, sid);
		}
		/// <summary>
		/// Same mapping as the class form, except that the object GUID comes from the attribute's
		/// schema GUID, which scopes the check to that single attribute.
		/// </summary>
		public bool AccessCheck(Access access, AttributeType attribute, ClassType applyToClass, AccessScope scope, SecurityIdentifier sid) {
			var objectType = attribute == null ? Guid.Empty : attribute.SchemaGuid;
			var inheritedObjectType = applyToClass == null ? Guid.Empty : applyToClass.SchemaGuid;
			return InternalAccessCheck(access, objectType, inheritedObjectType, scope, sid);
		}
		/// <summary>
		/// Each of the four control rights is checked alone with its extended-right GUID as the
		/// object type, and the standard bits in permissionRights are checked together with
		/// Guid.Empty. Example: ResetPassword | ReadProperty makes one call with
		/// ExtendedRight.ResetPassword.Guid, then one with ReadProperty and Guid.Empty.
		/// </summary>
		public bool AccessCheck(Access access, ClassType applyToClass, AccessScope scope, SecurityIdentifier sid) {
			var inheritedObjectType = applyToClass == null ? Guid.Empty : applyToClass.SchemaGuid;
			// Bits outside this mask and the four control rights are not consulted by this
			// overload.
			var permissionRights = Access.FullControl | Access.WriteProperty | Access.ReadProperty | Access.CreateChild | Access.Delete | Access.DeleteChild | Access.DeleteTree | Access.ModifyPermission;
			// Starting at true means an access value with none of the handled bits returns true
			// without any InternalAccessCheck call. The result && guards stop at the first denied
			// right, so later rights are not evaluated.
			var result = true;
			if ((access & Access.ResetPassword) != 0)
				result = InternalAccessCheck(Access.ResetPassword, ExtendedRight.ResetPassword.Guid, inheritedObjectType, scope, sid);
			if (result && (access & Access.ChangePassword) != 0)
				result &= InternalAccessCheck(Access.ChangePassword, ExtendedRight.ChangePassword.Guid, inheritedObjectType, scope, sid);
			if (result && (access & Access.SendAs) != 0)
				result &= InternalAccessCheck(Access.SendAs, ExtendedRight.SendAs.Guid, inheritedObjectType, scope, sid);
			if (result && (access & Access.ReceiveAs) != 0)
				result &= InternalAccessCheck(Access.ReceiveAs, ExtendedRight.ReceiveAs.Guid, inheritedObjectType, scope, sid);
			if (result && (access & permissionRights) != 0)
				result &= InternalAccessCheck(access & permissionRights, Guid.Empty, inheritedObjectType, scope, sid);
			return result;
		}
		/// <summary>
		/// Only ModifyPermission, FullControl and the four control rights are consulted here. The
		/// first two are each checked with both GUIDs empty, and the control rights go to the
		/// class-level overload with a null class so that each one gets its extended-right GUID.
		/// </summary>
		public bool AccessCheck(Access access, AccessScope scope, SecurityIdentifier sid) {
			var result = true;
			const Access controlAccessRights = Access.ResetPassword | Access.ChangePassword | Access.SendAs | Access.ReceiveAs;
			if ((access & Access.ModifyPermission) != 0)
				result = InternalAccessCheck(Access.ModifyPermission, Guid.Empty, Guid.Empty, scope, sid);
			if (result && (access & Access.FullControl) != 0)
				result &= InternalAccessCheck(Access.FullControl, Guid.Empty, Guid.Empty, scope, sid);
			if (result && (access & controlAccessRights) != 0)
				result &= AccessCheck(access & controlAccessRights, null, scope, sid);
			return result;
		}
		[Obsolete("Use SecurityIdentifier instead")]
		public void AddAccessRule(Access access, AttributeType attribute, ClassType applyToClass, AccessScope scope, Sid sid) => AddAccessRule(access, attribute, applyToClass, scope, new SecurityIdentifier(sid.ToString()));
		[Obsolete("Use SecurityIdentifier instead")]
		public void AddAccessRule(Access access, ClassType childClass, ClassType applyToClass, AccessScope scope, Sid sid) => AddAccessRule(access, childClass, applyToClass, scope, new SecurityIdentifier(sid.ToString()));
		[Obsolete("Use SecurityIdentifier instead")]
		public void AddAccessRule(Access access, ClassType applyToClass, AccessScope scope, Sid sid) => AddAccessRule(access, applyToClass, scope, new SecurityIdentifier(sid.ToString()));
		[Obsolete("Use SecurityIdentifier instead")]
		public void AddAccessRule(Access access, AccessScope scope, Sid sid) => AddAccessRule(access, scope, new SecurityIdentifier(sid.ToString()));
		/// <summary>
		/// Maps the attribute and class to GUIDs exactly as the matching AccessCheck overload does,
		/// so a rule added here is found by a check made with the same arguments.
		/// </summary>
		public void AddAccessRule(Access access, AttributeType attribute, ClassType applyToClass, AccessScope scope, SecurityIdentifier sid) {
			var objectType = attribute == null ? Guid.Empty : attribute.SchemaGuid;
			var inheritedObjectType = applyToClass == null ? Guid.Empty : applyToClass.SchemaGuid;
			InternalAddAccessRule(access, objectType, inheritedObjectType, scope, sid);
		}
		public void AddAccessRule(Access access, ClassType childClass, ClassType applyToClass, AccessScope scope, SecurityIdentifier sid) {
			var objectType = childClass == null ? Guid.Empty : childClass.SchemaGuid;
			var inheritedObjectType = applyToClass == null ? Guid.Empty : applyToClass.SchemaGuid;
			InternalAddAccessRule(access, objectType, inheritedObjectType, scope, sid);
		}
		/// <summary>
		/// Mirrors the AccessCheck split but does not short-circuit. Each requested control right
		/// and the standard-rights group gets its own InternalAddAccessRule call, so one request
		/// can add up to five entries.
		/// </summary>
		public void AddAccessRule(Access access, ClassType applyToClass, AccessScope scope, SecurityIdentifier sid) {
			var inheritedObjectType = applyToClass == null ? Guid.Empty : applyToClass.SchemaGuid;
			var permissionRights = Access.FullControl | Access.WriteProperty | Access.ReadProperty | Access.CreateChild | Access.Delete | Access.DeleteChild | Access.DeleteTree | Access.ModifyPermission;
			if ((access & Access.ResetPassword) != 0)
				InternalAddAccessRule(Access.ResetPassword, ExtendedRight.ResetPassword.Guid, inheritedObjectType, scope, sid);
			if ((access & Access.ChangePassword) != 0)
				InternalAddAccessRule(Access.ChangePassword, ExtendedRight.ChangePassword.Guid, inheritedObjectType, scope, sid);
			if ((access & Access.SendAs) != 0)
				InternalAddAccessRule(Access.SendAs, ExtendedRight.SendAs.Guid, inheritedObjectType, scope, sid);
			if ((access & Access.ReceiveAs) != 0)
				InternalAddAccessRule(Access.ReceiveAs, ExtendedRight.ReceiveAs.Guid, inheritedObjectType, scope, sid);
			if ((access & permissionRights) != 0)
				InternalAddAccessRule(access & permissionRights, Guid.Empty, inheritedObjectType, scope, sid);
		}
		/// <summary>
		/// Adds ModifyPermission and FullControl as separate entries with empty GUIDs, and routes
		/// control rights through the class-level overload with a null class; other bits are
		/// dropped.
		/// </summary>
		public void AddAccessRule(Access access, AccessScope scope, SecurityIdentifier sid) {
			const Access controlAccessRights = Access.ResetPassword | Access.ChangePassword | Access.SendAs | Access.ReceiveAs;
			if ((access & Access.ModifyPermission) != 0)
				InternalAddAccessRule(Access.ModifyPermission, Guid.Empty, Guid.Empty, scope, sid);
			if ((access & Access.FullControl) != 0)
				InternalAddAccessRule(Access.FullControl, Guid.Empty, Guid.Empty, scope, sid);
			if ((access & controlAccessRights) != 0)
				AddAccessRule(access & controlAccessRights, null, scope, sid);
		}
		/// <summary>
		/// Lets an instance be used wherever a byte[] is expected. A null instance converts to null
		/// instead of throwing, and otherwise GetBinaryForm runs on every conversion.
		/// </summary>
		public static implicit operator byte[](ObjectSecurity raw) {
			if (raw == null)
				return null;
			return raw.GetBinaryForm();
		}
		[Obsolete("Use SecurityIdentifier instead")]
		public void RemoveAccessRule(Access access, AttributeType attribute, ClassType applyToClass, AccessScope scope, Sid sid) => RemoveAccessRule(access, attribute, applyToClass, scope, new SecurityIdentifier(sid.ToString()));
		[Obsolete("Use SecurityIdentifier instead")]
		public void RemoveAccessRule(Access access, ClassType childClass, ClassType applyToClass, AccessScope scope, Sid sid) => RemoveAccessRule(access, childClass, applyToClass, scope, new SecurityIdentifier(sid.ToString()));
		[Obsolete("Use SecurityIdentifier instead")]
		public void RemoveAccessRule(Access access, ClassType applyToClass, AccessScope scope, Sid sid) => RemoveAccessRule(access, applyToClass, scope, new SecurityIdentifier(sid.ToString()));
		[Obsolete("Use SecurityIdentifier instead")]
		public void RemoveAccessRule(Access access, AccessScope scope, Sid sid) => RemoveAccessRule(access, scope, new SecurityIdentifier(sid.ToString()));
		/// <summary>
		/// All of these removal overloads pass AccessType.Allow, so they only ask
		/// InternalRemoveAccessRule for allow entries. Removing any other access type goes through
		/// the IAccessRule overload, which forwards rule.AccessType.
		/// </summary>
		public void RemoveAccessRule(Access access, AttributeType attribute, ClassType applyToClass, AccessScope scope, SecurityIdentifier sid) {
			var objectType = attribute == null ? Guid.Empty : attribute.SchemaGuid;
			var inheritedObjectType = applyToClass == null ? Guid.Empty : applyToClass.SchemaGuid;
			InternalRemoveAccessRule(access, AccessType.Allow, objectType, inheritedObjectType, scope, sid);
		}
		public void RemoveAccessRule(Access access, ClassType childClass, ClassType applyToClass, AccessScope scope, SecurityIdentifier sid) {
			var objectType = childClass == null ? Guid.Empty : childClass.SchemaGuid;
			var inheritedObjectType = applyToClass == null ? Guid.Empty : applyToClass.SchemaGuid;
			InternalRemoveAccessRule(access, AccessType.Allow, objectType, inheritedObjectType, scope, sid);
		}
		/// <summary>
		/// Splits the flags the same way as the class-level AddAccessRule, issuing one removal per
		/// control right plus one for the standard-rights group.
		/// </summary>
		public void RemoveAccessRule(Access access, ClassType applyToClass, AccessScope scope, SecurityIdentifier sid) {
			var inheritedObjectType = applyToClass == null ? Guid.Empty : applyToClass.SchemaGuid;
			var permissionRights = Access.FullControl | Access.WriteProperty | Access.ReadProperty | Access.CreateChild | Access.Delete | Access.DeleteChild | Access.DeleteTree | Access.ModifyPermission;
			if ((access & Access.ResetPassword) != 0)
				InternalRemoveAccessRule(Access.ResetPassword, AccessType.Allow, ExtendedRight.ResetPassword.Guid, inheritedObjectType, scope, sid);
			if ((access & Access.ChangePassword) != 0)
				InternalRemoveAccessRule(Access.ChangePassword, AccessType.Allow, ExtendedRight.ChangePassword.Guid, inheritedObjectType, scope, sid);
			if ((access & Access.SendAs) != 0)
				InternalRemoveAccessRule(Access.SendAs, AccessType.Allow, ExtendedRight.SendAs.Guid, inheritedObjectType, scope, sid);
			if ((access & Access.ReceiveAs) != 0)
				InternalRemoveAccessRule(Access.ReceiveAs, AccessType.Allow, ExtendedRight.ReceiveAs.Guid, inheritedObjectType, scope, sid);
			if ((access & permissionRights) != 0)
				InternalRemoveAccessRule(access & permissionRights, AccessType.Allow, Guid.Empty, inheritedObjectType, scope, sid);
		}
		/// <summary>
		/// Same routing as the scope-only AddAccessRule: ModifyPermission and FullControl are
		/// removed with empty GUIDs, and control rights are removed via the class-level overload.
		/// </summary>
		public void RemoveAccessRule(Access access, AccessScope scope, SecurityIdentifier sid) {
			const Access controlAccessRights = Access.ResetPassword | Access.ChangePassword | Access.SendAs | Access.ReceiveAs;
			if ((access & Access.ModifyPermission) != 0)
				InternalRemoveAccessRule(Access.ModifyPermission, AccessType.Allow, Guid.Empty, Guid.Empty, scope, sid);
			if ((access & Access.FullControl) != 0)
				InternalRemoveAccessRule(Access.FullControl, AccessType.Allow, Guid.Empty, Guid.Empty, scope, sid);
			if ((access & controlAccessRights) != 0)
				RemoveAccessRule(access & controlAccessRights, null, scope, sid);
		}
		/// <summary>
		/// Rebuilds the object GUID by preferring a non-empty attribute GUID, then a non-empty
		/// child-class GUID, else Guid.Empty. ApplyToClass is dereferenced with no null check, so
		/// rules passed here must have it set.
		/// </summary>
		public void RemoveAccessRule(IAccessRule rule) {
			var objectType = rule.Attribute != null && rule.Attribute.SchemaGuid != Guid.Empty
					  ? rule.Attribute.SchemaGuid
					  : rule.ChildClass != null && rule.ChildClass.SchemaGuid != Guid.Empty
						? rule.ChildClass.SchemaGuid
						: Guid.Empty;
			var inheritedObjectType = rule.ApplyToClass.SchemaGuid;
			InternalRemoveAccessRule(rule.Access, rule.AccessType, objectType, inheritedObjectType, rule.Scope, rule.Trustee);
		}
		public abstract ICollection<IAccessRule> GetAccessRules();
		public abstract byte[] GetBinaryForm();
		public abstract ICollection<IAccessRule> GetExplicitAccessRules();
		public abstract SecurityIdentifier GetOwner();
		/// <summary>
		/// Callers pass Guid.Empty for objectType or inheritedObjectType when no attribute, child
		/// class or apply-to class was given. The Access value may hold one control right or a
		/// combined group of standard rights.
		/// </summary>
		protected abstract bool InternalAccessCheck(Access access, Guid objectType, Guid inheritedObjectType, AccessScope scope, SecurityIdentifier sid);
		protected abstract void InternalAddAccessRule(Access access, Guid objectType, Guid inheritedObjectType, AccessScope scope, SecurityIdentifier sid);
		protected abstract void InternalRemoveAccessRule(Access access, AccessType accessType, Guid objectType, Guid inheritedObjectType, AccessScope scope, SecurityIdentifier sid);
		/// <summary>
		/// includeSections uses the standard AccessControlSections flags to name which descriptor
		/// parts the bytes cover; how they are applied is left to the derived class.
		/// </summary>
		public abstract void SetBinaryForm(byte[] binaryForm, AccessControlSections includeSections);
	}
}
