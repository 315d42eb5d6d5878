/*
 * Declares XML serialization, either into a supplied XmlWriter or as a string.
 */
using ScoresLib.Store;

using MongoDB.Bson;
using System.Xml;
using System.Xml.XPath;
namespace ScoresLib.Model
{
    public interface IToXml
    {
        void ToXml(XmlWriter writer);
        string ToXml();
    }
}
