/*
 * One user's entry on a board: an id, a display name, an untyped value, and a ranking set by
 * whatever ranks the board. It writes itself as a flat JSON object and reads one back token by
 * token, keeping a numeric Value as the reader's own number object and a quoted Value as a string.
 */
using System;
using System.IO;
using Newtonsoft.Json;
using ScoresLib;

namespace ScoresLib.Model
{
    public class Score:IJsonable
    {
        public string UserId { get; set; }
        public string FriendlyName { get; set; }
        /// <summary>
        /// Typed as object so numbers and numeric strings both fit; the ranking code in this
        /// library converts it to an integer before comparing.
        /// </summary>
        public object Value { get; set; }
        public int Ranking { get; set; }

        public string ToJson()
        {
            var s = new StringWriter();
            JsonWriter writer = new JsonTextWriter(s);
            this.ToJson(writer);
            return s.GetStringBuilder().ToString();
        }

        public void ToJson(JsonWriter writer)
        {
            writer.WriteStartObject();
            writer.WritePropertyName("UserId");
            writer.WriteValue(UserId);
            writer.WritePropertyName("FriendlyName");
            writer.WriteValue(FriendlyName);
            writer.WritePropertyName("Value");
            writer.WriteValue(Value);
            writer.WritePropertyName("Ranking");
            writer.WriteValue(Ranking);
            writer.WriteEndObject();
        }

        /// <summary>
        /// Stops at the first EndObject, so it expects a flat object and must be called with the
        /// reader at or before that object's opening brace. A numeric Value keeps the boxed number
        /// Json.NET produced, normally a long or a double.
        /// </summary>
        public void FromJson(JsonReader reader)
        {
            string prop = "";
            bool go = true;
            while (go && reader.Read())
            {
                switch (reader.TokenType)
                {
                    case JsonToken.PropertyName:
                        prop = reader.Value.ToString();
                        break;
                    case JsonToken.Integer:
                    case JsonToken.Float:
                        switch (prop)
                        {
                            case "Ranking":
                                // Ranking goes through Int32.Parse of the token text, so a float
                                // ranking such as 2.5 throws FormatException.
                                Ranking = Int32.Parse(reader.Value.ToString());
                                break;
                            case "Value":
                                Value = reader.Value;
                                break;
                        }
                        break;
                    case JsonToken.String:
                        switch (prop)
                        {
                            case "UserId":
                                UserId = reader.Value.ToString();
                                break;
                            case "FriendlyName":
                                FriendlyName = reader.Value.ToString();
                                break;
                            case "Value":
                                Value = reader.Value.ToString();
                                break;
                        }
                        break;
                    case JsonToken.EndObject:
                        go = false;
                        break;
                }
            }
        }
    }
}
