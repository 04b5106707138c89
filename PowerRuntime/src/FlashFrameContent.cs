/*
 * Builds one keyframe from an XML node whose children are read strictly by position: the first ten
 * hold the name, start frame, duration, sound, metadata and tween settings as text, and the
 * eleventh holds the frame's objects. Each object element carries a Type attribute naming the
 * subclass parser to use, and an unknown name throws, which aborts the whole animation load. The
 * ContentSerializer attribute names each Objects entry "Object" when the class goes through the
 * XNA content serializer.
 */
using Microsoft.Xna.Framework.Content;
using System;
using System.Xml;

namespace PowerRuntime
{
    public class FlashFrameContent
    {
        public static FlashFrameContent ParseFromXML(XmlNode node)
        {
            FlashFrameContent content = new FlashFrameContent();
            content.Name = node.ChildNodes.Item(0).InnerText;
            content.StartFrame = int.Parse(node.ChildNodes.Item(1).InnerText);
            content.Duration = int.Parse(node.ChildNodes.Item(2).InnerText);
            content.SoundName = node.ChildNodes.Item(3).InnerText;
            content.MetaData = node.ChildNodes.Item(4).InnerText;
            content.HasTween = bool.Parse(node.ChildNodes.Item(5).InnerText);
            // Floats use the invariant culture so "0.5" parses the same on every locale, while the
            // integers and booleans above use plain Parse and throw on malformed text.
            content.TweenEasing = float.Parse(node.ChildNodes.Item(6).InnerText, System.Globalization.CultureInfo.InvariantCulture);
            content.TweenRotate = node.ChildNodes.Item(7).InnerText;
            content.TweenRotateTimes = float.Parse(node.ChildNodes.Item(8).InnerText, System.Globalization.CultureInfo.InvariantCulture);
            content.TweenScale = bool.Parse(node.ChildNodes.Item(9).InnerText);
            // The array is sized from the eleventh child's element count, so a frame with no
            // objects gets a zero-length array rather than null.
            content.Objects = new FlashObjectContent[node.ChildNodes.Item(10).ChildNodes.Count];
            for (int i = 0; i < node.ChildNodes.Item(10).ChildNodes.Count; ++i)
            {
                XmlNode slotNode = node.ChildNodes.Item(10).ChildNodes.Item(i);
                // If an object element lacks the Type attribute, GetNamedItem returns null and
                // reading Value below throws a NullReferenceException.
                XmlAttribute typeAttribute = (XmlAttribute)slotNode.Attributes.GetNamedItem("Type");
                // Matching is on the full type name, exact and case-sensitive.
                switch (typeAttribute.Value)
                {
                    case "PowerRuntime.FlashGraphicContent":
                        content.Objects[i] = FlashGraphicContent.ParseFromXML(slotNode);
                        break;
                    case "PowerRuntime.FlashTimelineObjectContent":
                        content.Objects[i] = FlashTimelineObjectContent.ParseFromXML(slotNode);
                        break;
                    case "PowerRuntime.FlashPolygonContent":
                        content.Objects[i] = FlashPolygonContent.ParseFromXML(slotNode);
                        break;
                    default:
                        throw new Exception("Found unknown class in XML FlashAnimationContent deserializer: " + typeAttribute.Value);
                }                
            }
            return content;
        }

        public string Name;
        public int StartFrame;
        public int Duration;
        public string SoundName;
        public string MetaData;
        public bool HasTween;
        public float TweenEasing;
        public string TweenRotate;
        public float TweenRotateTimes;
        public bool TweenScale;
        [ContentSerializer(CollectionItemName = "Object")]
        public FlashObjectContent[] Objects;
    }
}
