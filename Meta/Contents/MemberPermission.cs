/*
 * Registers member administration as a permission area, pairing the MemberAdmin id and a name key
 * with a new MemberPermissionType for each read.
 */
using Meta.Passport;

namespace Meta.Contents {
	public class MemberPermission:IPluginType {
		public int PermissionId { get { return PermissionDefine.MemberAdmin; } }

		public string PermissionName { get { return "$User$Manage"; } }

		public IPermissionType PermissionType { get { return new MemberPermissionType(); } }

	}
}
