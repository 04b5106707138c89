/*
 * Reads an XML description of a Flash-style animation from the title's MonoContent folder into a
 * tree of plain content objects. LoadFromXML splits the document into a main timeline, a library
 * of named timelines and a library of named polygons. Each ParseFromXML walks child nodes strictly
 * by position, so element order in the XML, not element names, decides which field a value lands
 * in. Timelines hold layers, layers hold key frames, and frames hold objects whose class is picked
 * from a Type attribute. Parsing fills only the libraries' arrays, so BuildDictionary must be
 * called before their name lookups work.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Content;
using System.Xml;
using Microsoft.Xna.Framework.Graphics;

namespace PowerRuntime
{
    public class FlashAnimationContent
    {
        public FlashTimelineContent Timeline;
        public FlashTimelineLibraryContent TimelineLibrary;
        public PolygonLibraryContent PolygonLibrary;

        public FlashAnimationContent() { }

        /// <summary>
        /// Comments are skipped while reading so that comment nodes never take up a ChildNodes
        /// position. The root's first child must hold three nodes in this order: the timeline, the
        /// timeline library and the polygon library.
        /// </summary>
        public static FlashAnimationContent LoadFromXML(string fileName)
        {
            XmlDocument document = new XmlDocument();
            XmlReaderSettings settings = new XmlReaderSettings();
            settings.IgnoreComments = true;
            settings.IgnoreWhitespace = true;

            // Paths are relative to the MonoContent folder, so "Hero.xml" opens
            // MonoContent/Hero.xml, joined with the platform's separator.
            fileName = Path.Combine("MonoContent", fileName);
            document.Load(XmlReader.Create(TitleContainer.OpenStream(fileName), settings));
            FlashAnimationContent flashAnimationContent = new FlashAnimationContent();

            flashAnimationContent.Timeline = FlashTimelineContent.ParseFromXML(document.DocumentElement.FirstChild.ChildNodes.Item(0));
            flashAnimationContent.TimelineLibrary = FlashTimelineLibraryContent.ParseFromXML(document.DocumentElement.FirstChild.ChildNodes.Item(1));
            flashAnimationContent.PolygonLibrary = PolygonLibraryContent.ParseFromXML(document.DocumentElement.FirstChild.ChildNodes.Item(2));
            return flashAnimationContent;
        }

        /// <summary>
        /// Expects numbers separated by single spaces and parsed with the invariant culture, so '.'
        /// is the decimal mark: "1.5 -2 3" gives {1.5, -2, 3}. Split keeps empty entries, so an
        /// empty string or a doubled space yields an empty token, and float.Parse throws
        /// FormatException on it.
        /// </summary>
        public static float[] UnpackFloatArray(string floatArray)
        {
            string[] strArrays = floatArray.Split(new char[] { ' ' });
            float[] singleArray = new float[strArrays.Length];
            for (int i = 0; i < strArrays.Length; i++)
            {
                singleArray[i] = float.Parse(strArrays[i], CultureInfo.InvariantCulture);
            }
            return singleArray;
        }

        /// <summary>
        /// The low byte becomes red, then green and blue, and the high byte becomes alpha. For
        /// example, 0x80FF0000 gives R=0, G=0, B=255, A=128. Each cast to byte keeps only the
        /// lowest eight bits of the shifted value.
        /// </summary>
        public static Color UnpackColor(uint packedColor)
        {
            return new Color() { R = (byte)packedColor, G = (byte)(packedColor >> 8), B = (byte)(packedColor >> 16), A = (byte)(packedColor >> 24) };
        }
    }

    public class FlashTimelineContent
    {
        public int TotalFrames;

        /// <summary>
        /// These item names only matter to the XNA content serializer; the positional XML parser
        /// below does not consult them.
        /// </summary>
        [ContentSerializer(CollectionItemName = "Layer")]
        public FlashLayerContent[] Layers;

        public FlashTimelineContent() { }

        /// <summary>
        /// Child 0 is the frame count text. Child 1 is a container whose child elements each become
        /// one layer, in document order.
        /// </summary>
        public static FlashTimelineContent ParseFromXML(XmlNode node)
        {
            FlashTimelineContent flashTimelineContent = new FlashTimelineContent();
            flashTimelineContent.TotalFrames = int.Parse(node.ChildNodes.Item(0).InnerText);
            flashTimelineContent.Layers = new FlashLayerContent[node.ChildNodes.Item(1).ChildNodes.Count];

            for (int i = 0; i < node.ChildNodes.Item(1).ChildNodes.Count; i++)
            {
                XmlNode item = node.ChildNodes.Item(1).ChildNodes.Item(i);
                flashTimelineContent.Layers[i] = FlashLayerContent.ParseFromXML(item);
            }
            return flashTimelineContent;
        }
    }

    public class FlashLayerContent
    {
        public string Name;
        public int TotalFrames;

        [ContentSerializer(CollectionItemName = "KeyFrame")]
        public FlashFrameContent[] KeyFrames;

        public FlashLayerContent() { }

        /// <summary>
        /// Children by position are name, frame count, then the key frame container. Key frames
        /// keep their XML order; nothing here sorts them or checks them against TotalFrames.
        /// </summary>
        public static FlashLayerContent ParseFromXML(XmlNode node)
        {
            FlashLayerContent flashLayerContent = new FlashLayerContent();
            flashLayerContent.Name = node.ChildNodes.Item(0).InnerText;
            flashLayerContent.TotalFrames = int.Parse(node.ChildNodes.Item(1).InnerText);
            flashLayerContent.KeyFrames = new FlashFrameContent[node.ChildNodes.Item(2).ChildNodes.Count];
            for (int i = 0; i < node.ChildNodes.Item(2).ChildNodes.Count; i++)
            {
                XmlNode item = node.ChildNodes.Item(2).ChildNodes.Item(i);
                flashLayerContent.KeyFrames[i] = FlashFrameContent.ParseFromXML(item);
            }
            return flashLayerContent;
        }
    }

    public class FlashFrameContent
    {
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

        public FlashFrameContent() { }

        /// <summary>
        /// Reads eleven positional children: name, start frame, duration, sound name, metadata,
        /// tween flag, easing, rotate mode, rotate count, scale flag and the object container.
        /// bool.Parse accepts only true/false text in any case, and the floats use the invariant
        /// culture, so a malformed value throws instead of falling back to a default.
        /// </summary>
        public static FlashFrameContent ParseFromXML(XmlNode node)
        {
            FlashFrameContent flashFrameContent = new FlashFrameContent();
            flashFrameContent.Name = node.ChildNodes.Item(0).InnerText;
            flashFrameContent.StartFrame = int.Parse(node.ChildNodes.Item(1).InnerText);
            flashFrameContent.Duration = int.Parse(node.ChildNodes.Item(2).InnerText);
            flashFrameContent.SoundName = node.ChildNodes.Item(3).InnerText;
            flashFrameContent.MetaData = node.ChildNodes.Item(4).InnerText;
            flashFrameContent.HasTween = bool.Parse(node.ChildNodes.Item(5).InnerText);
            flashFrameContent.TweenEasing = float.Parse(node.ChildNodes.Item(6).InnerText, CultureInfo.InvariantCulture);
            flashFrameContent.TweenRotate = node.ChildNodes.Item(7).InnerText;
            flashFrameContent.TweenRotateTimes = float.Parse(node.ChildNodes.Item(8).InnerText, CultureInfo.InvariantCulture);
            flashFrameContent.TweenScale = bool.Parse(node.ChildNodes.Item(9).InnerText);
            flashFrameContent.Objects = new FlashObjectContent[node.ChildNodes.Item(10).ChildNodes.Count];

            for (int i = 0; i < node.ChildNodes.Item(10).ChildNodes.Count; i++)
            {
                XmlNode item = node.ChildNodes.Item(10).ChildNodes.Item(i);
                // The Type attribute's full class name chooses which subclass parser reads this
                // object node.
                XmlAttribute namedItem = (XmlAttribute)item.Attributes.GetNamedItem("Type");

                switch (namedItem.Value)
                {
                    case "PowerRuntime.FlashGraphicContent":
                        {
                            flashFrameContent.Objects[i] = FlashGraphicContent.ParseFromXML(item);
                            // continue moves on to the next object and skips the throw below; only
                            // a Type matching none of the three cases reaches it.
                            continue;
                        }
                    case "PowerRuntime.FlashTimelineObjectContent":
                        {
                            flashFrameContent.Objects[i] = FlashTimelineObjectContent.ParseFromXML(item);
                            continue;
                        }
                    case "PowerRuntime.FlashPolygonContent":
                        {
                            flashFrameContent.Objects[i] = FlashPolygonContent.ParseFromXML(item);
                            continue;
                        }
                }
                throw new Exception(string.Concat("Found unknown class in XML FlashAnimationContent deserializer: ", namedItem.Value));
            }
            return flashFrameContent;
        }
    }

    public abstract class FlashObjectContent
    {
        public string Name;
        public string MetaName;
        public int CurrentFrame;
        public string Animation;
        public float[] Values;
        public Color Color;

        protected FlashObjectContent() { }

        /// <summary>
        /// Fills the six fields shared by every object kind from children 0 to 5 and returns the
        /// same instance it was given. The graphic subclass then reads its extra child at index 6.
        /// The color child is hex digits with no prefix, for example "FF0000FF", which
        /// AllowHexSpecifier parses and UnpackColor turns into opaque red.
        /// </summary>
        public static FlashObjectContent ParseObjectFromXML(FlashObjectContent flashObjectContent, XmlNode node)
        {
            flashObjectContent.Name = node.ChildNodes.Item(0).InnerText;
            flashObjectContent.MetaName = node.ChildNodes.Item(1).InnerText;
            flashObjectContent.CurrentFrame = int.Parse(node.ChildNodes.Item(2).InnerText);
            flashObjectContent.Animation = node.ChildNodes.Item(3).InnerText;
            flashObjectContent.Values = FlashAnimationContent.UnpackFloatArray(node.ChildNodes.Item(4).InnerText);
            flashObjectContent.Color = FlashAnimationContent.UnpackColor(uint.Parse(node.ChildNodes.Item(5).InnerText, NumberStyles.AllowHexSpecifier));
            return flashObjectContent;
        }
    }

    public class FlashGraphicContent : FlashObjectContent
    {
        public string Sheet;

        public FlashGraphicContent() { }

        public static FlashGraphicContent ParseFromXML(XmlNode node)
        {
            FlashGraphicContent flashGraphicContent = new FlashGraphicContent();
            ParseObjectFromXML(flashGraphicContent, node);
            // Child 6, which follows the six shared fields, holds the sheet name.
            flashGraphicContent.Sheet = node.ChildNodes.Item(6).InnerText;
            return flashGraphicContent;
        }
    }

    public class FlashTimelineObjectContent : FlashObjectContent
    {
        public FlashTimelineObjectContent() { }

        public static FlashTimelineObjectContent ParseFromXML(XmlNode node)
        {
            FlashTimelineObjectContent flashTimelineContent = new FlashTimelineObjectContent();
            ParseObjectFromXML(flashTimelineContent, node);
            return flashTimelineContent;
        }
    }

    public class FlashPolygonContent : FlashObjectContent
    {
        public FlashPolygonContent() { }

        public static FlashPolygonContent ParseFromXML(XmlNode node)
        {
            FlashPolygonContent flashPolygonContent = new FlashPolygonContent();
            ParseObjectFromXML(flashPolygonContent, node);
            return flashPolygonContent;
        }
    }

    public class FlashTimelineLibraryObjectContent
    {
        public string Name;
        public FlashTimelineContent Timeline;

        public FlashTimelineLibraryObjectContent() { }
    }

    public class FlashTimelineLibraryContent
    {
        [ContentSerializer(CollectionItemName = "TimelineContent")]
        public FlashTimelineLibraryObjectContent[] Timelines;

        [ContentSerializerIgnore]
        private Dictionary<string, FlashTimelineLibraryObjectContent> timelineDictionary;

        public FlashTimelineLibraryContent() { }

        /// <summary>
        /// Must run before GetTimelineContent, because ParseFromXML fills only the array and leaves
        /// the dictionary null. Keys are timeline names. If a name repeats, the later entry is
        /// kept, because the indexer overwrites where Add would throw.
        /// </summary>
        public void BuildDictionary()
        {
            timelineDictionary = new Dictionary<string, FlashTimelineLibraryObjectContent>(Timelines.Length);
            for (int i = 0; i < Timelines.Length; i++)
            {
                timelineDictionary[Timelines[i].Name] = Timelines[i];
            }
        }

        /// <summary>
        /// Throws KeyNotFoundException for an unknown name, and NullReferenceException if
        /// BuildDictionary has not run.
        /// </summary>
        public FlashTimelineContent GetTimelineContent(string name)
        {
            return timelineDictionary[name].Timeline;
        }

        /// <summary>
        /// Child 0 is a container of entries. Each entry holds a name at position 0 and a timeline
        /// node at position 1, parsed by the same positional rules as the main timeline.
        /// </summary>
        public static FlashTimelineLibraryContent ParseFromXML(XmlNode node)
        {
            FlashTimelineLibraryContent flashTimelineLibraryContent = new FlashTimelineLibraryContent();
            flashTimelineLibraryContent.Timelines = new FlashTimelineLibraryObjectContent[node.ChildNodes.Item(0).ChildNodes.Count];

            for (int i = 0; i < node.ChildNodes.Item(0).ChildNodes.Count; i++)
            {
                XmlNode xmlNodes = node.ChildNodes.Item(0).ChildNodes.Item(i);
                FlashTimelineLibraryObjectContent flashTimelineLibraryObjectContent = new FlashTimelineLibraryObjectContent();
                flashTimelineLibraryObjectContent.Name = xmlNodes.ChildNodes.Item(0).InnerText;
                flashTimelineLibraryObjectContent.Timeline = FlashTimelineContent.ParseFromXML(xmlNodes.ChildNodes.Item(1));
                flashTimelineLibraryContent.Timelines[i] = flashTimelineLibraryObjectContent;
            }
            return flashTimelineLibraryContent;
        }
    }

    public class PolygonContent
    {
        public string Name;
        public float[] Data;

        public PolygonContent() { }
    }

    public class PolygonLibraryContent
    {
        [ContentSerializer(CollectionItemName = "PolygonContent")]
        public PolygonContent[] Polygons;

        [ContentSerializerIgnore]
        private Dictionary<string, PolygonContent> polygonDictionary;

        public PolygonLibraryContent() { }

        /// <summary>
        /// Same contract as the timeline library: call it before GetPoints. A repeated name
        /// replaces the earlier polygon.
        /// </summary>
        public void BuildDictionary()
        {
            polygonDictionary = new Dictionary<string, PolygonContent>(Polygons.Length);
            for (int i = 0; i < Polygons.Length; i++)
            {
                polygonDictionary[Polygons[i].Name] = Polygons[i];
            }
        }

        public Vector2[] GetPoints(string name)
        {
            return RawToPoints(polygonDictionary[name].Data);
        }

        /// <summary>
        /// Pairs consecutive floats as x,y: {0, 0, 10, 0, 10, 5} gives (0,0), (10,0), (10,5). The
        /// count must be even so that every x has a y. A new array is built on each GetPoints call.
        /// </summary>
        private Vector2[] RawToPoints(float[] raw)
        {
            Vector2[] vector2 = new Vector2[raw.Length / 2];
            for (int i = 0; i < raw.Length; i += 2)
            {
                vector2[i / 2] = new Vector2(raw[i], raw[i + 1]);
            }
            return vector2;
        }

        /// <summary>
        /// Polygon data is the same space-separated float text that UnpackFloatArray reads. It
        /// stays as raw floats until GetPoints pairs them into points.
        /// </summary>
        public static PolygonLibraryContent ParseFromXML(XmlNode node)
        {
            PolygonLibraryContent polygonLibraryContent = new PolygonLibraryContent();
            polygonLibraryContent.Polygons = new PolygonContent[node.ChildNodes.Item(0).ChildNodes.Count];
            for (int i = 0; i < node.ChildNodes.Item(0).ChildNodes.Count; i++)
            {
                XmlNode xmlNodes = node.ChildNodes.Item(0).ChildNodes.Item(i);
                PolygonContent polygonContent = new PolygonContent();
                polygonContent.Name = xmlNodes.ChildNodes.Item(0).InnerText;
                polygonContent.Data = FlashAnimationContent.UnpackFloatArray(xmlNodes.ChildNodes.Item(1).InnerText);
                polygonLibraryContent.Polygons[i] = polygonContent;
            }
            return polygonLibraryContent;
        }
    }
}
