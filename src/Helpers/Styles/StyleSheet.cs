using System;
using System.Collections.Generic;
using System.Text.RegularExpressions;
using System.Xml;

namespace SvgRendererLibrary.Helpers.Styles
{
    /// <summary>
    /// Holds the CSS rules of the document's <b>style elements</b>, by selector.
    /// </summary>
    public class StyleSheet
    {
        private readonly Dictionary<string, StyleDictionary> rules = new Dictionary<string, StyleDictionary>();

        #region " CONSTRUCTORS "

        public StyleSheet(){}

        /// <summary>
        /// Create a StyleSheet from the style elements of a document
        /// </summary>
        /// <param name="svgDoc">The SVG document</param>
        /// <param name="nsmgr">Binds the "svg" prefix; null for a document without a namespace</param>
        public StyleSheet(XmlDocument svgDoc, XmlNamespaceManager nsmgr)
        {
            XmlNodeList styleNodes = nsmgr == null ? svgDoc.SelectNodes("//style") : svgDoc.SelectNodes("//svg:style", nsmgr);
            foreach (XmlNode styleNode in styleNodes)
            {
                // InnerText joins plain text and CDATA; comments are dropped before the rules are
                // read. A later rule for the same selector wins.
                string css = Regex.Replace(styleNode.InnerText, @"/\*.*?\*/", string.Empty, RegexOptions.Singleline);
                foreach (Match rule in Regex.Matches(css, @"([^{}]+)\{([^{}]*)\}"))
                {
                    string selector = Regex.Replace(rule.Groups[1].Value.Trim(), @"\s+", " ");
                    if (!rules.ContainsKey(selector)) rules[selector] = new StyleDictionary();
                    rules[selector].Apply(rule.Groups[2].Value);
                }
            }
        }
        #endregion

        #region " PROPERTIES "

        /// <summary>
        /// The declarations of the selector's rule as a CSS string, or an empty string
        /// </summary>
        /// <param name="selector">i.e. ".axis text"</param>
        public string this[string selector]
        {
            get
            {
                StyleDictionary rule;
                return rules.TryGetValue(selector, out rule) ? rule.Css : string.Empty;
            }
        }

        /// <summary>
        /// Gets the styles of an element: the rules of its classes, then its attributes, then its
        /// style attribute
        /// </summary>
        public StyleDictionary GetStyle(XmlNode xmlNode)
        {
            StyleDictionary style = new StyleDictionary();
            XmlNode classNode = xmlNode.Attributes.GetNamedItem("class");
            if (classNode != null)
            {
                foreach (string className in classNode.Value.Split(new char[] { ' ' }, StringSplitOptions.RemoveEmptyEntries))
                {
                    style.Apply(this["." + className]);
                }
            }
            style.ApplyAttributes(xmlNode);
            // The style attribute is applied once more, so it wins over attributes that follow it.
            style.Apply(xmlNode);
            return style;
        }

        #endregion
    }
}
