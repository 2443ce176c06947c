/*
 * Plain serializable settings object with three text labels and ten decimal amounts. XmlSerializer
 * writes each value as an XML attribute of the same name. The class has no logic or validation.
 */
using System;
using System.Xml.Serialization;
using Meta.Web;
using Meta;
using Meta.Diagnostics;

namespace FendeVo.Configuration
{
   [System.Serializable ]
    public class Score
    {
        /// <summary>
        /// Parameterless constructor, which XmlSerializer needs in order to create instances while
        /// reading.
        /// </summary>
        public Score()
        {
        }

        
        /// <summary>
        /// Starts null, and XmlSerializer writes no attribute for a null string, so an unset
        /// ExtendName is absent from the XML.
        /// </summary>
        string extendName;

        [XmlAttribute("ExtendName")]
        public string ExtendName
        {
            get { return extendName; }
            set { extendName = value; }
        }


        /// <summary>
        /// Starts as an empty string, unlike ExtendName and Unit, so Name is always present when
        /// serialized.
        /// </summary>
        string name = "";

        [XmlAttribute("Name")]
        public string Name
        {
            get { return name; }
            set { name = value; }
        }

        /// <summary>
        /// Defaults to 1 rather than 0 and is exposed further down through Rate.
        /// </summary>
        decimal rate = 1;

       
        

        string unit;

        [XmlAttribute("Unit")]
        public string Unit
        {
            get { return unit; }
            set { unit = value; }
        }
	
	[XmlAttribute("Rate")]
        public decimal Rate
        {
            get { return rate; }
            set { rate = value; }
        }
	
        /// <summary>
        /// This amount and the ones after it default to zero with two decimal places kept, so
        /// Initial prints as 0.00 until it is set.
        /// </summary>
        decimal initial = 0.00M;

        [XmlAttribute("Initial")]
        public decimal Initial
        {
            get { return initial; }
            set { initial = value; }
        }

        decimal post = 0.00M;

        [XmlAttribute("Post")]
        public decimal Post
        {
            get { return post; }
            set { post = value; }
        }

        decimal comment = 0.00M;

        [XmlAttribute("Comment")]
        public decimal Comment
        {
            get { return comment; }
            set { comment = value; }
        }

        decimal download = 0.00M;

        [XmlAttribute("Download")]
        public decimal Download
        {
            get { return download; }
            set { download = value; }
        }

        decimal business = 0.00M;

        [XmlAttribute("Business")]
        public decimal Business
        {
            get { return business; }
            set { business = value; }
        }

        decimal vote = 0.00M;

        [XmlAttribute("Vote")]
        public decimal Vote
        {
            get { return vote; }
            set { vote = value; }
        }


        decimal amount = 0.00M;

        [XmlAttribute("Amount")]
        public decimal Amount
        {
            get { return amount; }
            set { amount = value; }
        }


        decimal price = 0.00M;

        [XmlAttribute("Price")]
        public decimal Price
        {
            get { return price; }
            set { price = value; }
        }
        /// <summary>
        /// Defaults to 1, like Rate, so a Score read from XML without a Count attribute keeps the
        /// value 1.
        /// </summary>
        decimal count = 1;

        [XmlAttribute("Count")]
        public decimal Count
        {
            get { return count; }
            set { count = value; }
        }
    }
}
