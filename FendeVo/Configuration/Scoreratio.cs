/*
 * Serializable record that pairs a group id, a type number and a decimal ratio, each stored as an
 * XML attribute.
 */
using System;
using System.Xml.Serialization;
using Meta.Web;
using Meta;
using Meta.Diagnostics;

namespace FendeVo.Configuration
{
   [System.Serializable ]
    public class Scoreratio
    {
        public Scoreratio()
        {
        }
        /// <summary>
        /// Public static fields holding 0 and 1. They are not readonly, so any code can reassign
        /// them.
        /// </summary>
        public static int UserGroupScoreratio = 0;
        public static int ChannelScoreratio = 1;

        

        int groupid = 0;
        int type = 0;
        decimal reta = 0;
        
        [XmlAttribute("GroupId")]
        public int GroupId
        {
            get { return groupid; }
            set { groupid = value; }
        }

        [XmlAttribute("ScoreType")]
        public int ScoreType
        {
            get { return type; }
            set { type = value; }
        }

        /// <summary>
        /// Serialized under the attribute name "Reta", spelled as the property is.
        /// </summary>
        [XmlAttribute("Reta")]
        public decimal Reta 
        {
            get { return reta; }
            set { reta = value; }
        }

    }
}
