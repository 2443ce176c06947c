/*
 * Service methods that check the current user's permissions, either by permission and value ids or
 * for an enumeration type found by its type code.
 */
using Meta.Passport;
using Meta.Contents.Common;
using Meta.Data;

namespace Meta.Contents.Services
{
	public class Util : Service
	{
		/// <summary>
		/// 验证权限
		/// </summary>
		public bool Validate(int pid, int vid)
		{
			return Meta.Passport.Permissions.Validate(pid, vid, CurrentUser);
		}
		/// <summary>
		/// 验证枚举权限
		/// </summary>
		public bool ValidateByEnum(string typecode,int eid)
		{
			Meta.Data.EnumType et = Dictionarys.GetDDType(typecode);
			if (et != null)
				return Meta.Passport.Permissions.Validate(et.ID + PermissionDefine.EnumFactor, eid, CurrentUser);
			return false;
		}
	}
}
