/*
 * Describes an update package for XmlSerializer under a root element named "root": a list of files
 * to copy, the install page, code file and SQL file, and a description. The file list is written
 * inside a Files element, with each entry's name and target path held as XML attributes rather
 * than child elements.
 */
using System;
using System.Collections.Generic;
using System.Xml.Serialization;

namespace Meta.Platform.ComponentModel
{
    [Serializable]
    [XmlRoot("root")]
    public class UpdateFiles
    {
        private string installPage;

        private string codeFile;

        private string sqlFile;

        /// <summary>
        /// Starts as an empty list, so a new instance can take files without a null check, unless
        /// the setter later assigns null.
        /// </summary>
        private List<UpdateFiles.FileItem> files = new List<UpdateFiles.FileItem>();
        private string description;
        /// <summary>
        /// XmlArray wraps the entries in one Files element; with no XmlArrayItem, each child
        /// element is named FileItem after its type.
        /// </summary>
        [XmlArray("Files")]
        public List<UpdateFiles.FileItem> Files
        {
            get { return files; }
            set { files = value; }
        }

        public string InstallPage
        {
            get { return installPage; }
            set { installPage = value; }
        }

        public string CodeFile
        {
            get { return codeFile; }
            set { codeFile = value; }
        }
        public string SqlFile
        {
            get { return sqlFile; }
            set { sqlFile = value; }
        }
        public string Description
        {
            get { return description; }
            set { description = value; }
        }

        /// <summary>
        /// An entry is written as an element like FileItem FileName="a" DestPath="b", and a missing
        /// attribute leaves its property null.
        /// </summary>
        [Serializable]
        public class FileItem
        {
            private string fileName;
            [XmlAttribute("FileName")]
            public string FileName
            {
                get { return fileName; }
                set { fileName = value; }
            }
            private string destPath;
            [XmlAttribute("DestPath")]
            public string DestPath
            {
                get { return destPath; }
                set { destPath = value; }
            }
        }
    }
}
