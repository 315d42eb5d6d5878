/*
 * Holds one board's scores as a list in which each user appears once, and ranks them by integer
 * value, highest first. Add replaces the value of a user who is already present and otherwise
 * appends, keeping the public Count in step. SortAndRank reorders the list and numbers it from 1.
 * Count is a settable total kept apart from the list, so a page of a larger board can report the
 * full size, while SubsetCount reports how many scores are actually held. ToJson, FromJson and
 * ToXml convert the board and its scores, and each score writes or reads its own JSON through
 * Score.
 */
using System;
using System.IO;
using System.Xml;
using Newtonsoft.Json;
using ScoresLib;
using System.Collections.Generic;

namespace ScoresLib.Model
{
    public class LeaderBoard : ICollection<Score>, IJsonable, IToXml
    {
        /// <summary>
        /// Backing list in insertion order until SortAndRank runs; after that, index i holds the
        /// score ranked i+1.
        /// </summary>
        List<Score> _scores = new List<Score>();

        /// <summary>
        /// Read-only positional access into the current list order; an index out of range throws
        /// ArgumentOutOfRangeException from List.
        /// </summary>
        public Score this [int index]
        {
            get
            {
                return _scores[index];
            }
        }

        public string BoardId { get; set; }

        public string BoardName { get; set; }

        /// <summary>
        /// Add and Remove keep this in step, but the constructor, Clear and FromJson do not, and
        /// the stores overwrite it with a board's total, so it can differ from SubsetCount.
        /// </summary>
        public int Count { get; set; }
        
        public LeaderBoard ()
        {
        }
        /// <summary>
        /// Copies the sequence as given, with no merging of duplicate users, and Count stays 0.
        /// </summary>
        public LeaderBoard (IEnumerable<Score> scores)
        {
            _scores.AddRange(scores);
        }

        #region ICollection<Score> implementation
        /// <summary>
        /// Matching is by UserId only; for an existing user only Value is replaced, so FriendlyName
        /// and Ranking stay as they were until the next SortAndRank.
        /// </summary>
        public void Add (Score item)
        {
            lock(this)
            {
                foreach(var s in _scores)
                {
                    if(s.UserId == item.UserId)
                    {
                        s.Value = item.Value;
                        return;
                    }
                }
                _scores.Add(item);
                // Count grows only for a new user, so adding two scores for one user leaves it at
                // 1.
                ++Count;
            }
        }

        /// <summary>
        /// Sorts descending through CompareValueAsInverseInt and then writes ranks 1..n by
        /// position; values "10", "30" and "20" end up as 30, 20, 10 with rankings 1, 2, 3.
        /// List.Sort is unstable, so equal values may land in either order and receive different
        /// consecutive ranks.
        /// </summary>
        public void SortAndRank()
        {
            lock(this)
            {
                _scores.Sort(CompareValueAsInverseInt);
                for(int i=0; i < _scores.Count; ++i)
                {
                    _scores[i].Ranking = i+1;
                }
            }
        }

        private static int CompareValueAsInt(Score x, Score y)
        {
            if (x == null) {
                if (y == null) {
                    return 0;
                }
                return -1;
            } else {
                if (y == null) {
                    return 1;
                }
                
                if ((int)(x.Value) < (int)(y.Value)) {
                    return -1;
                } else if ((int)(x.Value) == (int)(y.Value)) {
                    return 0;
                }
                return 1;
            }
        }

        /// <summary>
        /// Descending comparer: the larger integer sorts first and null entries sort last. Values
        /// go through Convert.ToInt32, so numeric strings are parsed, doubles are rounded, and text
        /// that is not an integer throws FormatException during the sort.
        /// </summary>
        private static int CompareValueAsInverseInt(Score x, Score y)
        {
            if (x == null)
            {
                if (y == null) {
                    return 0;
                }
                return 1;
            }
            else
            {
                if (y == null) {
                    return -1;
                }

                if (Convert.ToInt32(x.Value) < Convert.ToInt32(y.Value))
                {
                    return 1;
                }
                else if (Convert.ToInt32(x.Value) == Convert.ToInt32(y.Value))
                {
                    return 0;
                }
                return -1;
            }
        }

        /// <summary>
        /// Empties the list only; Count keeps its value.
        /// </summary>
        public void Clear ()
        {
            _scores.Clear();
        }

        /// <summary>
        /// Membership is by UserId, not by reference, so a different Score object for the same user
        /// counts as present.
        /// </summary>
        public bool Contains (Score item)
        {
            for (int i=0; i<_scores.Count; ++i)
            {
                if (_scores[i].UserId == item.UserId)
                {
                    return true;
                }
            }

            return false;
        }

        /// <summary>
        /// Copies until either the list or the array runs out, with no exception for a short array:
        /// with 4 scores, a 5-element array and arrayIndex 3, only the first 2 scores are copied.
        /// </summary>
        public void CopyTo (Score[] array, int arrayIndex)
        {
            lock(this)
            {
                for (int i=arrayIndex, j=0; j<_scores.Count && i < array.Length; i++, j++)
                {
                    array[i] = _scores[j];
                }
            }
        }

        public bool IsReadOnly {
            get {
                return false;
            }
        }

        /// <summary>
        /// Removes the first entry with the same UserId and lowers Count by one; returns false and
        /// leaves Count alone when the user is absent.
        /// </summary>
        public bool Remove (Score item)
        {
            for (int i=0; i<_scores.Count; ++i)
            {
                if (_scores[i].UserId == item.UserId)
                {
                    _scores.RemoveAt(i);
                    --Count;
                    return true;
                }
            }
            return false;
        }
        #endregion

        /// <summary>
        /// Number of scores actually held, which for a paged board is the page size rather than the
        /// board total kept in Count.
        /// </summary>
        public int SubsetCount
        {
            get
            {
                return _scores.Count;
            }
        }

        #region IEnumerable<Score> implementation
        /// <summary>
        /// Enumerates the live list, so a change to the board during enumeration makes List's
        /// enumerator throw InvalidOperationException.
        /// </summary>
        public System.Collections.Generic.IEnumerator<Score> GetEnumerator ()
        {
            return _scores.GetEnumerator();
        }
        #endregion

        #region IEnumerable implementation
        System.Collections.IEnumerator System.Collections.IEnumerable.GetEnumerator ()
        {
            return _scores.GetEnumerator();
        }
        #endregion

        #region IJsonable implementation
        /// <summary>
        /// Serialises into a StringWriter through a JsonTextWriter and returns the text that has
        /// built up.
        /// </summary>
        public string ToJson()
        {
            var s = new StringWriter();
            JsonWriter writer = new JsonTextWriter(s);
            this.ToJson(writer);
            return s.GetStringBuilder().ToString();
        }

        /// <summary>
        /// Writes BoardId, BoardName, SubsetCount and Count, then the scores as an array of
        /// objects.
        /// </summary>
        public void ToJson(JsonWriter writer)
        {
        	writer.WriteStartObject();
            writer.WritePropertyName("BoardId");
            writer.WriteValue(BoardId);
            writer.WritePropertyName("BoardName");
            writer.WriteValue(BoardName);
            writer.WritePropertyName("SubsetCount");
            writer.WriteValue(SubsetCount);
            writer.WritePropertyName("Count");
            writer.WriteValue(Count);
            writer.WritePropertyName("Scores");
            writer.WriteStartArray(); // array
            Score[] scores;
            // Copies the list under the lock so the scores are written from a snapshot; each score
            // is then written outside the lock.
            lock(this)
            {
                scores = new Score[_scores.Count];
                _scores.CopyTo(scores);
            }
            for(int i = 0; i < scores.Length; ++i)
            {
                scores[i].ToJson(writer);
            }
            writer.WriteEndArray(); // array
            writer.WriteEndObject();
        }

        /// <summary>
        /// Reads tokens until the first EndObject and remembers the last property name so the next
        /// value can be assigned to it. Call it with the reader at or just before the board's
        /// opening brace. Count is accepted as an integer or a quoted string, SubsetCount is
        /// ignored, and unknown properties are skipped.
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
                        switch (prop)
                        {
                            case "Count":
                                Count = Int32.Parse( reader.Value.ToString() );
                                break;
                        }
                        break;
                    case JsonToken.String:
                        switch (prop)
                        {
                            case "BoardId":
                                BoardId = reader.Value.ToString();
                                break;
                            case "BoardName":
                                BoardName = reader.Value.ToString();
                                break;
                            case "Count":
                                Count = Int32.Parse( reader.Value.ToString() );
                                break;
                        }
                        break;
                    // Score.FromJson parses each object in the Scores array and consumes tokens
                    // through its own EndObject, so this loop never sees a score's closing brace.
                    // Scores go into the list directly, bypassing Add, so Count is not changed and
                    // duplicate users are kept.
                    case JsonToken.StartArray:
                        switch(prop)
                        {
                            case "Scores":
                                var scoresgo = true;
                                while(scoresgo && reader.Read())
                                {
                                    switch(reader.TokenType)
                                    {
                                        case JsonToken.StartObject:
                                            var score = new Score();
                                            score.FromJson(reader);
                                            _scores.Add(score);
                                            break;
                                        case JsonToken.EndArray:
                                            scoresgo = false;
                                            break;
                                    }
                                }
                                break;
                        }
                        break;
                    // Ends the loop at the board's closing brace; a nested object in any property
                    // other than Scores would end it at that object's closing brace instead.
                    case JsonToken.EndObject:
                        go = false;
                        break;
                }
            }
        }
        #endregion

        #region IToXml implementation
        /// <summary>
        /// Emits a leaderboard element with boardid, boardname and count attributes, holding a
        /// scores element with one score element per entry. SubsetCount is not written, and each
        /// Value must be non-null because ToString is called on it.
        /// </summary>
        public void ToXml (XmlWriter writer)
        {
            writer.WriteStartElement("leaderboard");
            writer.WriteAttributeString("boardid", BoardId);
            writer.WriteAttributeString("boardname", BoardName);
            writer.WriteAttributeString("count", Count.ToString());
            writer.WriteStartElement("scores");
            foreach(var s in _scores)
            {
                writer.WriteStartElement("score");
                writer.WriteAttributeString("friendlyname", s.FriendlyName);
                writer.WriteAttributeString("userid", s.UserId);
                writer.WriteAttributeString("ranking", s.Ranking.ToString());
                writer.WriteAttributeString("value", s.Value.ToString());                
                writer.WriteEndElement();
            }
            writer.WriteEndElement();
            writer.WriteEndElement();
        }
        /// <summary>
        /// Writes an indented UTF-8 document with a single root into a MemoryStream; Flush and
        /// Close push buffered output into the stream before ToArray reads it. The encoding is
        /// created with a byte-order mark, so the decoded string begins with a U+FEFF character.
        /// </summary>
        public string ToXml ()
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
