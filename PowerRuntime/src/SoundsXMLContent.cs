/*
 * Loads a sound sheet description from an XML file in the title content. The root's first child
 * holds the sheet name as its first child and, as its second, a list of audio items. Each item's
 * five children are read by position into a WaveItemContent, with the instance count and priority
 * parsed as integers.
 */
using System;
using System.Xml;

namespace PowerRuntime
{
    public class WaveSheetContent
    {
        public static WaveSheetContent LoadFromXML(string contentDirectory, string fileName)
        {
            XmlDocument doc = new XmlDocument();
            XmlReaderSettings settings = new XmlReaderSettings();
            settings.IgnoreComments = true;
            settings.IgnoreWhitespace = true;
            fileName = System.IO.Path.Combine(contentDirectory, fileName);
            // Skipping comments and whitespace keeps the positional Item and FirstChild lookups
            // below pointing at elements only.
            doc.Load(XmlReader.Create(Microsoft.Xna.Framework.TitleContainer.OpenStream(fileName), settings));
            WaveSheetContent probabilities = new WaveSheetContent();
            probabilities.SheetName = doc.DocumentElement.FirstChild.FirstChild.InnerText;
            // The array is sized from the item list's element count, so a sheet with no items
            // yields a zero-length array.
            probabilities.AudioItems = new WaveItemContent[doc.DocumentElement.FirstChild.ChildNodes.Item(1).ChildNodes.Count];
            for (int i = 0; i < doc.DocumentElement.FirstChild.ChildNodes.Item(1).ChildNodes.Count; ++i)
            {
                // audioitem
                XmlNode node = doc.DocumentElement.FirstChild.ChildNodes.Item(1).ChildNodes.Item(i);
                // <name>aaa</name>
                XmlNode nameNode = doc.DocumentElement.FirstChild.ChildNodes.Item(1).ChildNodes.Item(i).ChildNodes.Item(0);
                // <link>bbb</link>
                XmlNode linkNode = doc.DocumentElement.FirstChild.ChildNodes.Item(1).ChildNodes.Item(i).ChildNodes.Item(1);
                // <instances>bbb</instances>
                XmlNode instancesNode = doc.DocumentElement.FirstChild.ChildNodes.Item(1).ChildNodes.Item(i).ChildNodes.Item(2);
                // <type>bbb</type>
                XmlNode typeNode = doc.DocumentElement.FirstChild.ChildNodes.Item(1).ChildNodes.Item(i).ChildNodes.Item(3);
                // <priority>bbb</priority>
                XmlNode priorityNode = doc.DocumentElement.FirstChild.ChildNodes.Item(1).ChildNodes.Item(i).ChildNodes.Item(4);

                WaveItemContent ele = new WaveItemContent();
                ele.Name = nameNode.InnerText;
                ele.Link = linkNode.InnerText;
                // Both integer fields use int.Parse, so empty or non-numeric text throws
                // FormatException and the whole sheet load fails.
                ele.NumInstances = int.Parse(instancesNode.InnerText);
                ele.Type = typeNode.InnerText;
                ele.Priority = int.Parse(priorityNode.InnerText);

                probabilities.AudioItems[i] = ele;
            }
            return probabilities;
        }

        public string SheetName;
        public WaveItemContent[] AudioItems;
    }

    /// <summary>
    /// Holds one sound entry read from the sheet, filled field by field from the five children of
    /// its XML element.
    /// </summary>
    public class WaveItemContent
    {
        /// <summary>
        /// Name in the xml file.
        /// </summary>
        public string Name;
        /// <summary>
        /// Link to the sound file.
        /// </summary>
        public string Link;
        /// <summary>
        /// Its number of instances in memory and concurrently.
        /// </summary>
        public int NumInstances;
        /// <summary>
        /// Its entity type.
        /// </summary>
        public string Type;
        /// <summary>
        /// Its priority.
        /// </summary>
        public int Priority;
    }
}
