/*
 * Supplies the permission system with two content-administration operates, page update and comment
 * management, whose ids are the constants 1 and 2.
 */
using System.Collections.Generic;
using Meta.Passport;

namespace Meta.Contents {
	public class ContentAdminPermissionType:IPermissionType {
		public const int HtmlAdmin=1;
		public const int CommentAdmin=2;
		public List<Operate> GetOperates() {
			List<Operate> list=new List<Operate>();
			list.Add(new Operate(HtmlAdmin,"页面更新",""));
			list.Add(new Operate(CommentAdmin,"$Manage$Comment","$CommentAdminHelp"));
			return list;
		}
	}
}
