/*
 * Interaction entity with an integer Grade, carrying the static EntityCode "tag".
 */
using Meta.Member;
namespace Meta.Member
{
    public class Tagged : Interaction
    {
        private int grade;
        public int Grade
        {
            get { return grade; }
            set { grade = value; }
        }

        public static string EntityCode = "tag";
    }
}
