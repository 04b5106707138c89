/*
 * Holds a timeline as its total frame count plus an array of layers, parsed from a node whose
 * first child is the frame count and whose second child lists layer elements in order.
 */
using Microsoft.Xna.Framework.Content;
using System.Xml;

namespace PowerRuntime
{
    public class FlashTimelineContent
    {
        public int TotalFrames;
        [ContentSerializer(CollectionItemName = "Layer")]
        public FlashLayerContent[] Layers;

        public static FlashTimelineContent ParseFromXML(XmlNode node)
        {
            FlashTimelineContent content = new FlashTimelineContent();
            content.TotalFrames = int.Parse(node.ChildNodes.Item(0).InnerText);
            // Both the main animation timeline and each library entry are parsed through this
            // method.
            content.Layers = new FlashLayerContent[node.ChildNodes.Item(1).ChildNodes.Count];
            for (int i = 0; i < node.ChildNodes.Item(1).ChildNodes.Count; ++i)
            {
                XmlNode slotNode = node.ChildNodes.Item(1).ChildNodes.Item(i);
                content.Layers[i] = FlashLayerContent.ParseFromXML(slotNode);
            }
            return content;
        }
    }
}
