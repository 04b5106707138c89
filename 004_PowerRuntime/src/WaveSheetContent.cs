/*
 * Loads a list of named audio entries from an XML file under MonoContent. The root's first child
 * holds the sheet name as its first child, followed by a container of items. Each item gives, by
 * position, a name, link text and an instance count. Items in the result keep their XML order.
 */
using Microsoft.Xna.Framework.Content;
using System.IO;
using Microsoft.Xna.Framework;
using System.Xml;

namespace PowerRuntime
{
    public class WaveSheetContent
    {
        public string SheetName;

        public WaveItemContent[] AudioItems;

        public WaveSheetContent() { }

        public static WaveSheetContent LoadFromXML(string fileName)
        {
            XmlDocument document = new XmlDocument();
            XmlReaderSettings settings = new XmlReaderSettings();
            settings.IgnoreComments = true;
            settings.IgnoreWhitespace = true;

            fileName = Path.Combine("MonoContent", fileName);
            document.Load(XmlReader.Create(TitleContainer.OpenStream(fileName), settings));

            WaveSheetContent result = new WaveSheetContent();
            // FirstChild is the same node as ChildNodes.Item(0), so the sheet name sits at
            // position 0 and the item container at position 1.
            result.SheetName = document.DocumentElement.FirstChild.FirstChild.InnerText;
            result.AudioItems = new WaveItemContent[document.DocumentElement.FirstChild.ChildNodes.Item(1).ChildNodes.Count];

            for (int i = 0; i < document.DocumentElement.FirstChild.ChildNodes.Item(1).ChildNodes.Count; i++)
            {
                XmlNode xmlNodes = document.DocumentElement.FirstChild.ChildNodes.Item(1).ChildNodes.Item(i);
                WaveItemContent wic = new WaveItemContent();
                wic.Name = document.DocumentElement.FirstChild.ChildNodes.Item(1).ChildNodes.Item(i).ChildNodes.Item(0).InnerText;
                wic.Link = document.DocumentElement.FirstChild.ChildNodes.Item(1).ChildNodes.Item(i).ChildNodes.Item(1).InnerText;
                // int.Parse throws on missing or non-numeric text, so every item needs a count as
                // its third child.
                wic.NumInstances = int.Parse(document.DocumentElement.FirstChild.ChildNodes.Item(1).ChildNodes.Item(i).ChildNodes.Item(2).InnerText);
                result.AudioItems[i] = wic;
            }
            return result;
        }
    }

    public class WaveItemContent
    {
        public string Name;
        public string Link;
        public int NumInstances;
    }
}
