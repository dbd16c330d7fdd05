using System;
using System.Collections;
using System.Xml;

namespace SvgRendererLibrary.Helpers.Styles
{
    /// <summary>
    /// Handles the DICTIONARY/HASHTABLE that holds all <b>the attributes that are applied to the ELEMENT</b>.
    /// </summary>
    public class StyleDictionary : DictionaryBase
    {
        #region " CONSTRUCTORS "

        public StyleDictionary(){}

        /// <summary>
        /// Create a new StyleDictionary from a CSS string
        /// </summary>
        public StyleDictionary(string cssString)
        {
            this.Apply(cssString);
        }

        /// <summary>
        /// Create a new StyleDictionary by copying an existing one
        /// </summary>
        public StyleDictionary(StyleDictionary styleDictionary)
        {
            // Copies through the Css text, so the new dictionary shares no table with the source.
            this.Apply( styleDictionary.Css );
        }
        
        /// <summary>
        /// Create a new StyleDictionary from the style attribute of an XML node
        /// </summary>
        public StyleDictionary(XmlNode xmlNode)
        {
            this.Apply(xmlNode);
        }
        #endregion

        /// <summary>
        /// Apply another StyleDictionary on top of this one (it overwrites the existing styles)
        /// </summary>
        /// <param name="styleDictionary">The object you want to apply on top</param>
        public void Apply(StyleDictionary styleDictionary)
        {
            this.Apply( styleDictionary.Css );
        }

        #region " PROPERTIES "

        public string this[string key]
        {
            get
            {
                // A missing key reads as an empty string, never null.
                string retVal = string.Empty;
                try
                {
                    if (Dictionary.Contains(key))
                        retVal = (string) (Dictionary[key]);
                }
                catch
                { }
                return retVal;
            }
            set { Dictionary[key] = value; }
        }

        /// <summary>
        /// Applies a CSS string on top of existing values
        /// </summary>
        /// <param name="cssString">the CSS style string (i.e. width:20px; height:22px; </param>
        public void Apply(string cssString)
        {
            string classValue = string.Empty;
            // A null string throws here. Pieces that are blank or have no colon are skipped.
            string[] cssList = cssString.Split(';');
            //get applied class name if it exists
            if (Dictionary.Contains("class"))
            {
                classValue = Dictionary["class"].ToString();
            }

            foreach (string kvcss in cssList)
            {
                if (kvcss.Trim() != string.Empty && kvcss.Contains(":"))
                {
                    // Only the first colon ends the name, so a value such as "url(a:b)" stays whole.
                    string[] kv = kvcss.Split(new char[] { ':' }, 2);
                    //concat applied class name
                    if (kv[0].Trim() == "class" && !string.IsNullOrEmpty(classValue) && !(" " + kv[1].Trim() + " ").Contains(" " + classValue + " "))
                    {
                        Dictionary[kv[0].Trim()] = classValue + " " + kv[1].Trim();
                    }
                    else
                    {
                        Dictionary[kv[0].Trim()] = kv[1].Trim();

                    }
                }
            }
        }

        public void ApplyAttributes(XmlNode xmlNode)
        {
            foreach (XmlNode a in xmlNode.Attributes)
            {
                // Names with a prefix, such as "xlink:href", and "id" are skipped. Plain
                // attributes overwrite directly, so "class" is not joined here. Later attributes
                // win over earlier ones.
                if (a.Name != "style" && a.Name != "id" && a.Name.IndexOf(':') == -1)
                {
                    this[a.Name] = a.Value;
                } 
                else if(a.Name == "style")
                {
                    this.Apply(a.Value);
                }
            }
        }

        /// <summary>
        /// Apply the node's style attribute onto the dictionary
        /// </summary>
        public void Apply(XmlNode xmlNode)
        {
            // Only the style attribute is read. Use ApplyAttributes to take the other attributes
            // too.
            XmlNode styleAttribute = xmlNode.Attributes.GetNamedItem("style");
            if (styleAttribute != null)
            {
                this.Apply(styleAttribute.Value);
            }
        }

        /// <summary>
        /// Add a CSS string into the Dictionary
        /// </summary>
        /// <param name="cssString">ie. width:20px; height:22px; </param>
        public void Add(string cssString)
        {
            string[] cssList = cssString.Split(';');
            foreach (string kvcss in cssList)
            {
                if (kvcss.Trim() != string.Empty)
                {
                    string[] kv = kvcss.Split(new char[] { ':' }, 2);
                    // Throws on a key that is already present, or on a non-blank piece without a
                    // colon, unlike Apply.
                    Dictionary.Add(kv[0].Trim(), kv[1].Trim());
                }
            }
        }

        /// <summary>
        /// Add a key/value into the Dictionary
        /// </summary>
        public void Add(string key, string value)
        {
            Dictionary.Add(key, value);
        }
        
        /// <summary>
        /// Checks whether the dictionary holds the given key
        /// </summary>
        public bool Contains(string key)
        {
            return Dictionary.Contains(key);
        }

        /// <summary>
        /// Removes a dictionary item
        /// </summary>
        public void Remove(string key)
        {
            Dictionary.Remove(key);
        }

        /// <summary>
        /// Gets an item from the HashTable.. 
        /// </summary>
        /// <param name="key">the name of the style (i.e. "x" or "width")</param>
        /// <param name="defaultValue">the DEFAULT value</param>
        public string GetItem(string key, string defaultValue)
        {
            // The default is used only when the key is absent. A stored empty value is returned as
            // is.
            if (Dictionary.Contains(key))
                return (string)Dictionary[key];
            return defaultValue;
        }

        /// <summary>
        /// Gets or sets the CSS string built from the styles held in this dictionary
        /// </summary>
        /// <value>The CSS.</value>
        public string Css
        {
            get
            {
                string retVal = String.Empty;
                // Entries come out in hash table order, not insertion order. An empty dictionary
                // gives an empty string.
                foreach (DictionaryEntry keyPair in Dictionary)
                    retVal += keyPair.Key + ": " + keyPair.Value + "; ";
                return retVal;
            }
            set
            {
                // Cleared first so the text replaces every style, and no old class is joined on.
                Dictionary.Clear();
                this.Apply(value);
            }
        }

        /// <summary>
        /// Clones this StyleDictionary.
        /// </summary>
        public StyleDictionary Clone()
        {
            return (new StyleDictionary(this));
        }

        #endregion
    }
}
