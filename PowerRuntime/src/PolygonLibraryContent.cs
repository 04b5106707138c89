/*
 * Keeps named polygons as flat float lists parsed from XML and turns them into point arrays on
 * request. ParseFromXML fills only the Polygons array; BuildDictionary must then run before
 * GetPoints, since lookups use a dictionary that parsing does not create and the content
 * serializer skips.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Content;
using System.Collections.Generic;
using System.Xml;

namespace PowerRuntime
{
    public class PolygonContent
    {
        public string Name;
        public float[] Data;
    }

    public class PolygonLibraryContent
    {
        /// <summary>
        /// Later entries overwrite earlier ones with the same name, and a null Polygons array
        /// throws here.
        /// </summary>
        public void BuildDictionary()
        {
            polygonDictionary = new Dictionary<string, PolygonContent>(Polygons.Length);
            for (int i = 0; i < Polygons.Length; ++i)
            {
                polygonDictionary[Polygons[i].Name] = Polygons[i];
            }
        }

        /// <summary>
        /// Builds a new Vector2 array on every call instead of caching it; an unknown name throws
        /// KeyNotFoundException.
        /// </summary>
        public Vector2[] GetPoints(string name)
        {
            return RawToPoints(polygonDictionary[name].Data);
        }

        /// <summary>
        /// Reads the floats as x,y pairs: {0, 0, 10, 0, 10, 5} gives (0,0), (10,0), (10,5). With an
        /// odd count the last x has no partner, so raw[i + 1] goes out of range and the call
        /// throws.
        /// </summary>
        private Vector2[] RawToPoints(float[] raw)
        {
            Vector2[] answer = new Vector2[raw.Length / 2];
            for (int i = 0; i < raw.Length; i += 2)
            {
                answer[i / 2] = new Vector2(raw[i], raw[i + 1]);
            }
            return answer;
        }

        /// <summary>
        /// Each polygon element holds a name first and a space-separated float list second, decoded
        /// with FlashAnimationContent.UnpackFloatArray.
        /// </summary>
        public static PolygonLibraryContent ParseFromXML(XmlNode node)
        {
            PolygonLibraryContent content = new PolygonLibraryContent();
            content.Polygons = new PolygonContent[node.ChildNodes.Item(0).ChildNodes.Count];
            for (int i = 0; i < node.ChildNodes.Item(0).ChildNodes.Count; ++i)
            {
                XmlNode polygonNode = node.ChildNodes.Item(0).ChildNodes.Item(i);
                PolygonContent polygonContent = new PolygonContent();
                polygonContent.Name = polygonNode.ChildNodes.Item(0).InnerText;
                polygonContent.Data = FlashAnimationContent.UnpackFloatArray(polygonNode.ChildNodes.Item(1).InnerText);
                content.Polygons[i] = polygonContent;
            }
            return content;
        }

        [ContentSerializer(CollectionItemName = "PolygonContent")]
        public PolygonContent[] Polygons = null;

        [ContentSerializerIgnore]
        Dictionary<string, PolygonContent> polygonDictionary;
    }
}
