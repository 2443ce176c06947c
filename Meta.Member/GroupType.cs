/*
 * Kinds of member group, stored as int: friends (0) and albums (1).
 */
namespace Meta.Member
{
	public enum GroupType : int
	{
		Friend = 0,
		Album = 1,
	}
}
