using System;
using System.Collections.Generic;

namespace Meta.Portal.Tags
{
#if OLDER_COPY // IDesgin and TagParam are built from Meta/Generating/Tags (Meta.Generating.Tags)
    /// <summary>
    /// Metadata a tag exposes for editing: its parameters, a default parameter, a title, a
    /// description and a button image.
    /// </summary>
    public interface IDesgin
    {
        List<TagParam> GetTagParams { get; }
        string Description { get; }
        string Title { get; }
        string ButtonImage { get; }
        TagParam DefaulParam { get;}
    }
#endif
}

namespace Meta.Portal
{
    /// <summary>
    /// Implicit values start at 0 in declared order, so reordering changes them.
    /// </summary>
    public enum MetaAttributeKey
    {
        Src,
        Method,
        Parems,
        Link,
        DateTimeFormat,
        Fields,
        Format,
        FormatA,
        Action
    }
}
