/*
 * Lists the recommendation ranks kept as enumeration items under the "Recommendation" type code.
 */
using System.Collections.Generic;
using Meta.Web.Common;

namespace FendeVo
{
    public class Recommendation
    {
        public static string TypeCode = "Recommendation";

        public static List<EnumItem> GetRecommendRanks()
        {
            return Enumerations.GetEnums(TypeCode, true);
        }
    }
}
