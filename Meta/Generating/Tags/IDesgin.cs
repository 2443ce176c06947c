/*
 * Exposes a tag's parameter list, default parameter, title, description and button image.
 */
using System.Collections.Generic;

namespace Meta.Generating.Tags
{
    public interface IDesgin
    {
        List<TagParam> GetTagParams { get;}
		string Description { get;}
        string Title { get;}
        string ButtonImage { get;}
        TagParam DefaulParam { get;}
    }
}
