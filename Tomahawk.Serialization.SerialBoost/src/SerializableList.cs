using System;
using System.Collections.Generic;
using System.Xml.Serialization;
using System.Xml;
using System.Xml.Schema;

namespace Tomahawk.Serialization.SerialBoost
{
    /// <summary>
    /// A list of items that can be serialized to xml using serial boost serialization.
    /// The topmost XmlElement name is the List tag type name, ex. "ListSerializableItem"
    /// Then a XmlElement for every item is serialized:
    /// <SerialBoostListItem type="ClassName" -runtime_type-""/>
    /// The reflection Type of the items should be preceeded by the item.
    /// To deserialize these items, the serial boost class factory must identify the classes and assemblies.
    /// </summary>
    public class SerializableList<T> : List<T>, IXmlSerializable
    {
        public XmlSchema GetSchema()
        {
            return null;
        }
        /// <summary>
        /// Accepts the list element whether the reader sits on it or before it, skipping any
        /// leading declaration, whitespace or comments.
        /// </summary>
        public void ReadXml(XmlReader reader)
        {
            if (reader.NodeType != XmlNodeType.Element)
                readToElement(reader);
            // Must be captured before Read(), since afterwards the reader no longer reports on the
            // list element.
            bool isEmptyElement = reader.IsEmptyElement;
            reader.Read();
            if (isEmptyElement)
            {
                return;
            }
            // Read the items until there are no items left.
            while (reader.NodeType != XmlNodeType.EndElement)
            {
                if (reader.NodeType == XmlNodeType.Element)
                {
                    bool skipEndElement;
                    // Items written by WriteXml are wrapped in SerialBoostListItem and need their
                    // end tag consumed; bare elements carrying a type attribute are not wrapped.
                    Type tType = SerializableList<T>.getItemType(reader, out skipEndElement); // Pass the name of the Xml element to us, we have the type info for this class in the XML file.
                    readUsingXmlSerialize(reader, tType);// Deserialize the element into the user class object using the classes own XmlSerialize interface.
                    if (skipEndElement)
                        reader.ReadEndElement();//Go past the ">"        
                }
                // Skips whitespace and comments between items so the loop condition sees the next
                // element or the list's end tag.
                reader.MoveToContent();
            }
            reader.ReadEndElement();//Go past the ">" 
        }

        public void WriteXml(XmlWriter writer)
        {
            foreach (T t in this)
            {
                writer.WriteStartElement("SerialBoostListItem");
                // The full type name written here is what getItemType resolves on load; renaming
                // or moving a class breaks reading older files.
                writer.WriteAttributeString("type", t.GetType().FullName);
                XmlSerializer itemSerializer = SerialBoost.Instance.GetXmlSerializer(t.GetType());
                itemSerializer.Serialize(writer,t);
                writer.WriteEndElement();
            }
        }
        private void readToElement(XmlReader xmlR)
        {
            while (xmlR.NodeType != XmlNodeType.Element)
            {
                if (!xmlR.Read())
                    throw new XmlException("No list element to read");
            }
        }
        private void readUsingXmlSerialize(XmlReader reader, Type tType)
        {
            // Reading builds a fresh XmlSerializer per item, while writing goes through
            // SerialBoost.Instance.GetXmlSerializer.
            XmlSerializer itemSerializer = new XmlSerializer(tType);
            T newItem = (T)itemSerializer.Deserialize(reader);
            this.Add(newItem);
        }

        private static Type getItemType(XmlReader reader, out bool skipEndElement)
        {
            String typeName = "";
            if (reader.Name == "SerialBoostListItem")
            {
                typeName = reader.GetAttribute("type");
                reader.Read();//Goto the actual element
                // A second Read steps over whitespace between the wrapper and the item element;
                // more than one intervening node is not skipped.
                if (reader.NodeType != XmlNodeType.Element)
                    reader.Read();//Go directly to element.
                skipEndElement = true;
            }
            else
            {
                typeName = reader.GetAttribute("type");
                skipEndElement = false;
            }

            Type elementType = null;
            // A missing or empty type attribute, or a name no loaded assembly resolves, falls back
            // to T, so unknown items load as the base type. A type that is not a T is refused
            // before anything is made of it.
            if (typeName == null || typeName == "")
                elementType = typeof(T);
            else
            {
                elementType = Tomahawk.Serialization.Reflection.AssemblyIndexer.Instance.GetTypeFromAssemblies(typeName);
                if (elementType == null)
                    elementType = typeof(T);
                else if (!typeof(T).IsAssignableFrom(elementType))
                    throw new InvalidCastException("The list item type " + typeName + " is not a " + typeof(T).FullName);
            }
            return elementType;//Get all the info needed to serialize this item
        }
    }
}
