/*
 * A list of leaderboards that serialises as a JSON array of board objects or as an XML
 * LeaderBoardCollection element, with each board writing its own content. FromJson rebuilds the
 * boards by handing each object in the array to LeaderBoard.FromJson, and the string form of ToXml
 * builds a full document around the overload that writes the element.
 */
using System.IO;
using System.Xml;
using Newtonsoft.Json;
using ScoresLib;
using System.Collections.Generic;

namespace ScoresLib.Model
{
    public class LeaderBoardCollection: List<LeaderBoard>, IJsonable, IToXml
    {
        public LeaderBoardCollection():base()
        {
        }
        /// <summary>
        /// Boards are added by reference, not copied.
        /// </summary>
        public LeaderBoardCollection(IList<LeaderBoard> boards):base()
        {
            this.AddRange(boards);
        }

        #region IJsonable implementation

        public string ToJson()
        {
            var s = new StringWriter();
            JsonWriter writer = new JsonTextWriter(s);
            this.ToJson(writer);
            return s.GetStringBuilder().ToString();
        }

        public void ToJson(JsonWriter writer)
        {
            writer.WriteStartArray();
            for(int i=0; i<Count; ++i)
            {
                this[i].ToJson(writer);
            }
            writer.WriteEndArray();
        }

        /// <summary>
        /// Reads until the first EndArray and may start before or on the array's opening bracket,
        /// since a StartArray token is ignored here. LeaderBoard.FromJson consumes each board
        /// object, including its Scores array, through its closing brace, so only the collection's
        /// own EndArray reaches this loop.
        /// </summary>
        public void FromJson(JsonReader reader)
        {
            bool go = true;
            while (go && reader.Read())
            {
                switch (reader.TokenType)
                {
                    case JsonToken.StartObject:
                        var board = new LeaderBoard();
                        board.FromJson(reader);
                        this.Add(board);
                        break;
                    case JsonToken.EndArray:
                        go = false;
                        break;
                }
            }
        }
        #endregion

        #region IToXml implementation
        /// <summary>
        /// Writes the boards without a wrapping element, so a caller can place them inside an
        /// element of its own.
        /// </summary>
        public void ContentToXml(XmlWriter writer)
        {
            foreach (var lb in this)
            {
                lb.ToXml(writer);
            }
        }
        public void ToXml(XmlWriter writer)
        {
            writer.WriteStartElement("LeaderBoardCollection");
            this.ContentToXml(writer);
            writer.WriteEndElement();
        }
        /// <summary>
        /// Uses the same document setup as LeaderBoard.ToXml() with LeaderBoardCollection as the
        /// single root, so the returned string also starts with a U+FEFF character.
        /// </summary>
        public string ToXml()
        {
            var s = new MemoryStream();
            XmlWriterSettings settings = new XmlWriterSettings();
            settings.Encoding = new System.Text.UTF8Encoding(true);
            settings.ConformanceLevel = System.Xml.ConformanceLevel.Document;
            settings.Indent = true;
            var writer = XmlWriter.Create(s,settings);
            this.ToXml(writer);
            writer.Flush();
            writer.Close();
            return System.Text.Encoding.UTF8.GetString(s.ToArray());
        }
        #endregion
    }
}
