/*
 * Base for AttributeFormatCollection elements; Clone is a shallow copy, so reference fields stay
 * shared between copies.
 */
using System;

namespace Meta.Controls
{
    /// <summary>
    /// AttributeFormatCollection 的元素
    /// </summary>
    public class AttributeFormat : ICloneable
    {
        public virtual object Clone()
        {
            return MemberwiseClone();
        }
    }
}
