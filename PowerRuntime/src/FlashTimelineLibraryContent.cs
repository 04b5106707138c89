/*
 * Keeps named timelines parsed from XML and offers lookup by name. ParseFromXML fills only the
 * Timelines array. BuildDictionary must then run before GetTimelineContent, because lookups go
 * through a dictionary that parsing never creates and the content serializer skips.
 */
using Microsoft.Xna.Framework.Content;
using System.Collections.Generic;
using System.Xml;

namespace PowerRuntime
{
    public class FlashTimelineLibraryObjectContent
    {
        public string Name;
        public FlashTimelineContent Timeline;
    }

    public class FlashTimelineLibraryContent
    {
        /// <summary>
        /// Rebuilds the name index from Timelines; when two entries share a name, the later one
        /// wins. A null Timelines array throws here.
        /// </summary>
        public void BuildDictionary()
        {
            timelineDictionary = new Dictionary<string, FlashTimelineLibraryObjectContent>(Timelines.Length);
            for (int i = 0; i < Timelines.Length; ++i)
            {
                timelineDictionary[Timelines[i].Name] = Timelines[i];
            }
        }

        /// <summary>
        /// Throws KeyNotFoundException for an unknown name, and NullReferenceException if
        /// BuildDictionary has not been called yet.
        /// </summary>
        public FlashTimelineContent GetTimelineContent(string name)
        {
            return timelineDictionary[name].Timeline;
        }

        public static FlashTimelineLibraryContent ParseFromXML(XmlNode node)
        {
            FlashTimelineLibraryContent content = new FlashTimelineLibraryContent();
            // Each library element holds a name as its first child and a full timeline node as its
            // second, parsed with the same routine as the main timeline.
            content.Timelines = new FlashTimelineLibraryObjectContent[node.ChildNodes.Item(0).ChildNodes.Count];
            for (int i = 0; i < node.ChildNodes.Item(0).ChildNodes.Count; ++i)
            {
                XmlNode libraryNode = node.ChildNodes.Item(0).ChildNodes.Item(i);
                FlashTimelineLibraryObjectContent libraryContent = new FlashTimelineLibraryObjectContent();
                libraryContent.Name = libraryNode.ChildNodes.Item(0).InnerText;
                libraryContent.Timeline = FlashTimelineContent.ParseFromXML(libraryNode.ChildNodes.Item(1));
                content.Timelines[i] = libraryContent;
            }
            return content;
        }

        [ContentSerializer(CollectionItemName = "TimelineContent")]
        public FlashTimelineLibraryObjectContent[] Timelines = null;

        /// <summary>
        /// Marked ignored so the index is left out of serialized content and must be rebuilt after
        /// loading.
        /// </summary>
        [ContentSerializerIgnore]
        Dictionary<string, FlashTimelineLibraryObjectContent> timelineDictionary;
    }
}
