/*
 * Describes a top-level menu for XML serialization, with Name and PermissionFlag as attributes and
 * its child plugin menus under a Childs element.
 */
using System;
using System.Xml.Serialization;
using System.Collections.Generic;

namespace Meta.Contents {
  [Serializable]
  public class MainMenu {
    private string name="";
    private int permissionFlag=-1;
    /// <summary>
    /// Starts empty, so Childs is non-null unless the setter assigns null.
    /// </summary>
    private List<PluginMenu> childmenus=new List<PluginMenu>();
    
    [XmlAttribute("Name")]
    public string Name { get{ return name; } set { name=value; } }
    [XmlAttribute("PermissionFlag")]
    public int PermissionFlag { get{ return permissionFlag; } set { permissionFlag=value; } }

    [XmlArray("Childs")]
    public List<PluginMenu> Childs { get { return childmenus; } set { childmenus=value; } }
  }
}
