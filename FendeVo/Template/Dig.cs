/*
 * Declares an empty class that holds no state and has no behavior.
 */
using Meta.Portal.Tags;

namespace FendeVo.Template
{
    public class Dig
    {
        public Dig()
        {
        }
    }
}
