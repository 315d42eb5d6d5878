/*
 * Declares JSON conversion to a string, into a writer, and back.
 */
using ScoresLib.Model;
using Newtonsoft.Json;
namespace ScoresLib {
    public interface IJsonable
    {
        string ToJson();
        void ToJson(JsonWriter writer);
        void FromJson(JsonReader reader);
    }
}
