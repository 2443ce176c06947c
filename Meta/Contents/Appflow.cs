/*
 * Models an approval flow whose ordered steps are role ids kept in one pipe-separated string.
 * RoleIds splits that string, and the other members walk it. StartRole gives the first step and
 * NextRole the one after a given role. UserInFlowRoles matches a user's roles against the steps,
 * and RoleList resolves and keeps the Role objects that FlowRole joins into an arrow chain.
 */
using System;
using System.Collections.Generic;
using Meta.Passport;

namespace Meta.Contents {
	/// <summary>
	/// 审核流
	/// </summary>
	public class Appflow {
		private int id;
		private string name;
		private string roles="";
		private Role[] rlist;

		public int Id {
			get { return id; }
			set { id=value; }
		}

		public string Name {
			get { return name; }
			set { name=value; }
		}

		public string Roles {
			get { return roles; }
			set { roles=value; }
		}

		public static Appflow Empty {
			get { return new Appflow { Roles="" }; }
		}

		/// <summary>
		/// 获取指定用户在审核流中的角色
		/// </summary>
		/// <param name="userid"></param>
		/// <returns></returns>
		public Role UserInFlowRoles(int userid) {
			List<Role> list=Meta.Passport.Roles.GetRolesForUser(userid);
			string[] ids=RoleIds;
			// Scans the steps from last to first, so a user holding several flow roles gets the
			// latest one; e.g. roles "3|7|9" with a user in roles 3 and 9 returns role 9.
			for(int i=ids.Length-1;i>-1;i--) {
				int rid=TypeParse.ToInt(ids[i]);
				foreach(Role r in list) {
					if(r.RoleId==rid)
						return r;
				}
			}
			return null;
		}

		private string[] RoleIds {
			get {
				if(!string.IsNullOrEmpty(roles)) {
					// Empty segments are dropped, so "3||7" yields two steps, 3 and 7.
					return roles.Split(new char[] { '|' },StringSplitOptions.RemoveEmptyEntries);
				}
				return new string[] { };
			}
		}

		public Role[] RoleList {
			get {
				// Built once on first read and kept; a later change to Roles does not rebuild this
				// array.
				if(rlist==null) {
					string[] ids=RoleIds;
					rlist=new Role[ids.Length];
					for(int i=0;i<ids.Length;i++) {
						Role r=Meta.Passport.Roles.GetRole(TypeParse.ToInt(ids[i]));
						// An id with no stored role still fills its slot with a new Role carrying
						// a placeholder name, so the array length always matches the step count.
						if(r==null) {
							r=new Role();
							r.RoleName="未知";
						}
						rlist[i]=r;
					}
				}
				return rlist;
			}
		}

		public string FlowRole {
			get {
				string ret="-> ";
				foreach(Role r in RoleList) {
					ret+=r.RoleName+" -> ";
				}
				return ret;
			}
		}

		public int StartRole() {
			// Returns -1 when no steps are set; otherwise the first id in the list.
			if(string.IsNullOrEmpty(roles))
				return -1;
			return TypeParse.ToInt(RoleIds[0]);
		}

		public int NextRole(int roleId) {
			string[] rids=RoleIds;
			// When roleId sits at step k this reads step k+1; e.g. roles "3|7|9" and roleId 7
			// gives index 2 and returns 9, while roleId 9 gives 3, equal to the length, so -1 is
			// returned.
			int i=StringHelper.IndexOfArray(roleId.ToString(),rids)+1;
			if(i<rids.Length)
				return TypeParse.ToInt(rids[i]);
			return -1;
		}
	}
}
