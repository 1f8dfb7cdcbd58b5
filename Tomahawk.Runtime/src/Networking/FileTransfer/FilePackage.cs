/*
 * Holds a list of files for transfer and serializes each entry to XML by hand. Each PackagedFile
 * writes its FileType string, then a FileData element whose "type" attribute names the runtime
 * type of the payload. Reading uses that attribute to resolve the type, and then runs a matching
 * XmlSerializer over the inner element.
 */
using System;
using Tomahawk.Serialization.SerialBoost;
using System.Xml.Serialization;
using System.Xml;
using Tomahawk.Serialization.Reflection;

namespace Tomahawk.Runtime.Networking.FileTransfer
{
    public class FilePackage
    {
        [XmlElement("FileList")]
        public SerializableList<PackagedFile> FileList;

        public FilePackage()
        {
            FileList = new SerializableList<PackagedFile>();
        }

        /// <summary>
        /// Implements IXmlSerializable, so XmlSerializer calls ReadXml and WriteXml for each entry
        /// instead of using the field attributes.
        /// </summary>
        public class PackagedFile : IXmlSerializable
        {
            [XmlElement("FileData")]
            public object FileData;

            [XmlElement("FileType")]
            public string FileType;


            public System.Xml.Schema.XmlSchema GetSchema()
            {
                return null;
            }

            public void ReadXml(System.Xml.XmlReader reader)
            {
                reader.ReadStartElement();

                FileType = reader.ReadElementString("FileType");

                // The reader now sits on the FileData element, so this reads the type name that
                // WriteXml stored there.
                string classType = reader.GetAttribute("type");

                Type t = AssemblyIndexer.Instance.GetTypeFromAssemblies(classType);

                // A serializer is built per entry because the payload type can differ from one
                // file to the next.
                XmlSerializer mSerializer = new XmlSerializer(t);
                reader.ReadStartElement();
                FileData = mSerializer.Deserialize(reader);
                reader.ReadEndElement();

                // Closes the wrapper element that was opened by the first ReadStartElement.
                reader.ReadEndElement();
            }

            public void WriteXml(System.Xml.XmlWriter writer)
            {
                writer.WriteElementString("FileType", this.FileType);

                writer.WriteStartElement("FileData");

                // The full type name written here is the key that ReadXml hands to AssemblyIndexer
                // to get the type back.
                writer.WriteAttributeString("type", FileData.GetType().FullName);

                Type t = FileData.GetType();

                XmlSerializer mSerializer = new XmlSerializer(t);

                mSerializer.Serialize(writer, FileData);

                writer.WriteEndElement();
            }
        }
    }
}
