/*
 * Parses the objects placed on a keyframe. The shared base parser fills the six common fields from
 * the first six children by position, and each subclass constructs its own instance and passes it
 * in. The graphic subclass also reads a seventh child as its sheet; the timeline-object and
 * polygon subclasses add nothing beyond the base fields.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Content;
using System.Xml;

namespace PowerRuntime
{
    public abstract class FlashObjectContent
    {
        /// <summary>
        /// Fills the given instance in place and returns that same instance, which is why
        /// subclasses create their object first and then call this.
        /// </summary>
        public static FlashObjectContent ParseObjectFromXML(FlashObjectContent flashObjectContent, XmlNode node)
        {
            flashObjectContent.Name = node.ChildNodes.Item(0).InnerText;
            flashObjectContent.MetaName = node.ChildNodes.Item(1).InnerText;
            flashObjectContent.CurrentFrame = int.Parse(node.ChildNodes.Item(2).InnerText);
            flashObjectContent.Animation = node.ChildNodes.Item(3).InnerText;
            flashObjectContent.Values = FlashAnimationContent.UnpackFloatArray(node.ChildNodes.Item(4).InnerText);
            // The colour text must be bare hex digits, since AllowHexSpecifier does not accept a
            // "0x" prefix; "FF0000FF" unpacks to R=255, G=0, B=0, A=255.
            flashObjectContent.Color = FlashAnimationContent.UnpackColor(uint.Parse(node.ChildNodes.Item(5).InnerText, System.Globalization.NumberStyles.AllowHexSpecifier));
            return flashObjectContent;
        }

        public string Name;
        public string MetaName;
        public int CurrentFrame;
        public string Animation;
        public float[] Values;
        public Color Color;
    }

    public class FlashGraphicContent: FlashObjectContent
    {
        public static FlashGraphicContent ParseFromXML(XmlNode node)
        {
            FlashGraphicContent content = new FlashGraphicContent();
            ParseObjectFromXML(content, node);
            // Only graphics have this seventh child; reading it for the other subclasses would go
            // past their children.
            content.Sheet = node.ChildNodes.Item(6).InnerText;
            return content;
        }

        public string Sheet;
    }

    public class FlashTimelineObjectContent : FlashObjectContent
    {
        public static FlashTimelineObjectContent ParseFromXML(XmlNode node)
        {
            FlashTimelineObjectContent content = new FlashTimelineObjectContent();
            ParseObjectFromXML(content, node);
            return content;
        }
    }

    public class FlashPolygonContent : FlashObjectContent
    {
        public static FlashPolygonContent ParseFromXML(XmlNode node)
        {
            FlashPolygonContent content = new FlashPolygonContent();
            ParseObjectFromXML(content, node);
            return content;
        }
    }
}
