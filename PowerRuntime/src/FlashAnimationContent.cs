/*
 * Loads an animation description from an XML file in the title content and splits it into a main
 * timeline, a library of named timelines and a library of polygons. Each of the three parts is
 * taken by position from the children of the root element's first child, so the file's element
 * order matters and element names are never checked. The two static helpers decode the
 * space-separated float lists and packed colours that the other parsers read.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Content;
using System;
using System.Globalization;
using System.IO;
using System.Xml;

namespace PowerRuntime
{
    public class FlashAnimationContent
    {
        public FlashTimelineContent Timeline;
        public FlashTimelineLibraryContent TimelineLibrary;
        public PolygonLibraryContent PolygonLibrary;

        public static FlashAnimationContent LoadFromXML(string contentDirectory, string fileName)
        {
            XmlDocument doc = new XmlDocument();
            XmlReaderSettings settings = new XmlReaderSettings();
            settings.IgnoreComments = true;
            settings.IgnoreWhitespace = true;
            fileName = Path.Combine(contentDirectory, fileName);
            // Skipping comments and whitespace keeps ChildNodes free of text and comment nodes
            // that would otherwise shift the positional Item indexes used by every parser.
            doc.Load(XmlReader.Create(TitleContainer.OpenStream(fileName), settings));
            FlashAnimationContent probabilities = new FlashAnimationContent();
            probabilities.Timeline = FlashTimelineContent.ParseFromXML(doc.DocumentElement.FirstChild.ChildNodes.Item(0));
            probabilities.TimelineLibrary = FlashTimelineLibraryContent.ParseFromXML(doc.DocumentElement.FirstChild.ChildNodes.Item(1));
            probabilities.PolygonLibrary = PolygonLibraryContent.ParseFromXML(doc.DocumentElement.FirstChild.ChildNodes.Item(2));
            return probabilities;
        }

        /// <summary>
        /// Splits on single spaces and parses each piece with the invariant culture, so "." is the
        /// decimal mark on any device; "1.5 2 -3" gives {1.5, 2, -3}, while an empty string or a
        /// doubled space yields an empty piece and float.Parse throws.
        /// </summary>
        public static float[] UnpackFloatArray(string floatArray)
        {
            string[] split = floatArray.Split(' ');
            float[] numArray = new float[split.Length];
            for (int index = 0; index < split.Length; ++index)
                numArray[index] = float.Parse(split[index], CultureInfo.InvariantCulture);
            return numArray;
        }

        /// <summary>
        /// The lowest byte becomes red, then green, blue and alpha in the highest byte; 0x80FF0000
        /// gives R=0, G=0, B=255, A=128.
        /// </summary>
        public static Color UnpackColor(uint packedColor)
        {
            return new Color {
                R = (byte)packedColor,
                G = (byte)(packedColor >> 8),
                B = (byte)(packedColor >> 16),
                A = (byte)(packedColor >> 24)
            };
        }
    }
}
