/*
 * Converts objects to and from XML strings with DataContractSerializer; OnlineDataFetcher uses it
 * to restore cached server responses from string settings.
 */
using System.Collections.Generic;
using System.IO;
using System.Runtime.Serialization;
using System.Text;
using System.Xml;

namespace WelreNix.API
{
    public static class Serializer
    {
        public static string DataContractSerialize(object objectToSerialize, List<System.Type> knownTypes = null)
        {
            // Uses the object's runtime type, so a derived instance serializes under its own
            // contract. A null object throws at the GetType call.
            DataContractSerializer dataContractSerializer = new DataContractSerializer(objectToSerialize.GetType(), knownTypes);

            StringBuilder stringBuilder = new StringBuilder();

            // The writer must be disposed before the builder is read, so that all buffered output
            // is flushed into it. Because it writes to a StringBuilder, the XML declaration
            // reports utf-16.
            using (XmlWriter xmlWriter = XmlWriter.Create(stringBuilder))
            {
                dataContractSerializer.WriteObject(xmlWriter, objectToSerialize);
            }

            return stringBuilder.ToString();
        }

        /// <summary>
        /// Extension on string; knownTypes must list any derived types that appear in base-typed
        /// members of the XML.
        /// </summary>
        public static object DataContractDeserialize(this string serialized, System.Type objectType, List<System.Type> knownTypes = null)
        {
            DataContractSerializer dataContractSerializer = new DataContractSerializer(objectType, knownTypes);

            // DTDs are ignored and no resolver is set, so parsing does not fetch external entities
            // or documents.
            XmlReaderSettings settings = new XmlReaderSettings()
            {
                DtdProcessing = DtdProcessing.Ignore,
                XmlResolver = null
            };
            XmlReader xmlReader = XmlReader.Create(new StringReader(serialized), settings);

            return dataContractSerializer.ReadObject(xmlReader);
        }
    }
}
