/*
 * Base class for entities that adds a string indexer over a bag of custom properties, with names
 * lower-cased so they match regardless of case. A name longer than 3 characters that starts with
 * t_ or p_ is resolved by reflection against a public property named by the rest of the name. That
 * property's value is then shown as yes/no text for booleans, or as an enumeration item's text
 * (t_) or path (p_).
 */
using System;
using System.Web;
using System.Reflection;
using System.Collections.Specialized;
using System.Data;

namespace Meta.Web.Common
{
    /// <summary>
    /// 实体基类
    /// </summary>
    public abstract class BaseObject
    {
        /// <summary>
        /// The setter always stores keys lower-cased.
        /// </summary>
        protected NameValueCollection customProperties = new NameValueCollection();

        public string this[ string name ]
        {
            get
            {
                if ( string.IsNullOrEmpty( name ) )
                {
                    return "";
                }
                string n = name.ToLower();
                // Names must have at least two characters for this prefix cut. A 3-character name
                // such as "t_x" skips the lookup below and reads the bag.
                string pre = n.Substring( 0, 2 );

                if ( n.Length > 3 )
                {
                    #region 枚举列表字段
                    //"t_"为文本"p_"为相对全路径
                    if ( pre == "t_" || pre == "p_" )
                    {
                        PropertyInfo[] properties = this.GetType().GetProperties();
                        PropertyInfo pi = null;
                        // For example, "T_Status" gives n "t_status" and fn "status", which
                        // matches a property named Status regardless of case.
                        string fn = n.Substring( 2 );
                        foreach ( PropertyInfo p in properties )
                        {
                            if ( p.Name.ToLower() == fn )
                            {
                                pi = p; break;
                            }
                        }
                        object val;
                        if ( pi != null )
                        {
                            val = pi.GetValue( this, null );
                            // A missing property, or one whose value is null, falls back to the
                            // bag under the full prefixed name.
                            if ( val == null )
                            {
                                return customProperties[ n ];
                            }
                        }
                        else
                        {
                            return customProperties[ n ];
                        }

                        if ( val.GetType() == typeof( Boolean ) )
                        {
                            return ( (Boolean)val ) ? "是" : "否";
                        }

                        // Any other value is converted to an int and used as an enumeration id.
                        // "t_" returns the item's text, "p_" returns its path joined with spaces,
                        // and an unknown id returns "".
                        EnumItem item = Enumerations.GetEnumItem( Utils.ToInt( val ) );
                        if ( item != null )
                        {
                            if ( pre == "t_" )
                            {
                                return item.Text;
                            }
                            else
                            {
                                return Enumerations.GetPathString( item, true, " " );
                            }
                        }
                        return "";
                    }
                    #endregion
                }
                return customProperties[ n ];
            }
            set
            {
                // Lower-casing here matches the getter, so "Name" and "name" reach the same entry.
                customProperties[ name.ToLower() ] = value;

            }
        }

        public NameObjectCollectionBase.KeysCollection Keys
        {
            get
            {
                return customProperties.Keys;
            }
        }
    }
}
