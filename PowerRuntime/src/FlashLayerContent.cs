/*
 * Holds one timeline layer, parsed from an XML node whose first three children are, in order, the
 * layer name, its total frame count and a list of keyframe elements.
 */
using Microsoft.Xna.Framework.Content;
using System.Xml;

namespace PowerRuntime
{
    public class FlashLayerContent
    {
        public string Name;
        public int TotalFrames;
        [ContentSerializer(CollectionItemName = "KeyFrame")]
        public FlashFrameContent[] KeyFrames;

        public static FlashLayerContent ParseFromXML(XmlNode node)
        {
            FlashLayerContent content = new FlashLayerContent();
            content.Name = node.ChildNodes.Item(0).InnerText;
            content.TotalFrames = int.Parse(node.ChildNodes.Item(1).InnerText);
            // Each keyframe element is handed to FlashFrameContent.ParseFromXML in document order,
            // so KeyFrames keeps the file's ordering; an empty list gives a zero-length array.
            content.KeyFrames = new FlashFrameContent[node.ChildNodes.Item(2).ChildNodes.Count];
            for (int i = 0; i < node.ChildNodes.Item(2).ChildNodes.Count; ++i)
            {
                XmlNode slotNode = node.ChildNodes.Item(2).ChildNodes.Item(i);
                content.KeyFrames[i] = FlashFrameContent.ParseFromXML(slotNode);
            }
            return content;
        }
    }
}
