using System;
using System.Xml.Serialization;
using System.Collections.Generic;

namespace Meta.Contents {
  /*
  <?xml version="1.0"?>
  <Scoreratioset xmlns:xsi="http://www.w3.org/2001/XMLSchema-instance" xmlns:xsd="http://www.w3.org/2001/XMLSchema">
    <Items>
      <Scoreratio GroupId="17" ScoreType="0" Reta="1.00" />
    </Items>
  </Scoreratioset>
  */
  [Serializable]
  [XmlRoot("Scoreratioset")]
  public class Scoreratioset:IConfig {
    List<Scoreratio> items=new List<Scoreratio>();

    [XmlArray("Items")]
    public List<Scoreratio> Items { get { return items; } set { items=value; } }

    public static Scoreratioset GetConfig() {
      return ConfigManager.GetConfig("scoreratioset.config",typeof(Scoreratioset)) as Scoreratioset;
    }

    /// <summary>
    /// Scans Items in order and returns the first entry matching both gid and type, so later
    /// duplicates are ignored. It returns null when nothing matches; with the sample above, GroupId
    /// 17 with type 1 gives null.
    /// </summary>
    public Scoreratio GetScoreratio(int gid,int type) {
      foreach(Scoreratio item in Items) {
        if(item.GroupId==gid && item.ScoreType==type) {
          return item;
        }
      }

      return null;
    }

    public string GetConfigfile() {
      return "scoreratioset.config";
    }
  }

  [Serializable]
  public class Scoreratio {
    public static int UserGroupScoreratio=0;
    public static int ChannelScoreratio=1;

    private int groupid;
    private int type;
    private decimal reta;

    [XmlAttribute("GroupId")]
    public int GroupId { get { return groupid; } set { groupid=value; } }
    [XmlAttribute("ScoreType")]
    public int ScoreType { get { return type; } set { type=value; } }
    [XmlAttribute("Reta")]
    public decimal Reta { get { return reta; } set { reta=value; } }
  }
}
