// Stand-in for the TOP SDK's XML response parser (no registry serves the SDK): it reads a
// platform response into T by XmlSerializer, whatever the root element is called.
namespace Top.Api.Parser
{
    using System.Xml.Linq;
    using System.Xml.Serialization;

    public class TopXmlParser<T>
    {
        /// <summary>
        /// Throws when body is not XML.
        /// </summary>
        public T Parse(string body)
        {
            XElement root = XDocument.Parse(body).Root;
            var serializer = new XmlSerializer(typeof(T), new XmlRootAttribute(root.Name.LocalName));
            using (var reader = root.CreateReader())
            {
                return (T)serializer.Deserialize(reader);
            }
        }
    }
}
