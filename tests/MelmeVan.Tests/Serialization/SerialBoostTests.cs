using System;
using System.IO;
using System.Text;
using Tomahawk.Serialization.Reflection;
using Tomahawk.Serialization.SerialBoost;
using Tomahawk.Serialization.SerialBoost.IO;
using Xunit;

namespace MelmeVan.Tests.Serialization
{
    /// <summary>
    /// The serialization core (004): XML with polymorphic lists, the boost binary format,
    /// archetype packages and type names.
    /// </summary>
    public class SerialBoostTests
    {
        public class Item { public string Name; }
        public class Book : Item { public int Pages; }
        public class Shelf { public SerializableList<Item> Items = new SerializableList<Item>(); }
        public class Node { public float Weight; public int Count; public bool Flag; public string Label; public Node Child; }

        /// <summary>
        /// Found by SerialBoost like 002's serializers; its TypeName spells the nested type with '.'.
        /// </summary>
        public class NodeSerializer : BoostSerializer
        {
            public override string TypeName { get { return "MelmeVan.Tests.Serialization.SerialBoostTests.Node"; } }
            public override string ShortTypeName { get { return "Node"; } }
            public override object CreateInstance() { return new Node(); }
            public override void Serialize(object obj2Serialize, EndianBinaryWriter writer) { SerializeInner(obj2Serialize, writer); }

            public override void SerializeInner(object obj2Serialize, EndianBinaryWriter writer)
            {
                Node node = (Node)obj2Serialize;
                writer.Write(node.Weight);
                writer.Write(node.Count);
                writer.Write(node.Flag);
                writer.Write(node.Label);
                SerializeObjectField(writer, node.Child);
            }

            public override void DeserializeInner(EndianBinaryReader reader, object targetObj)
            {
                Node node = (Node)targetObj;
                node.Weight = reader.ReadSingle();
                node.Count = reader.ReadInt32();
                node.Flag = reader.ReadBoolean();
                node.Label = reader.ReadString();
                node.Child = DeserializeObjectField<Node>(reader);
            }
        }

        private static byte[] toBinary(Node node)
        {
            MemoryStream stream = new MemoryStream();
            SerialBoost.Instance.getBoostSerializer(typeof(Node)).Serialize(node, new EndianBinaryWriter(stream));
            return stream.ToArray();
        }

        [Fact]
        public void XmlRoundTripKeepsListItemTypes()
        {
            Shelf shelf = new Shelf();
            shelf.Items.Add(new Item { Name = "plain" });
            shelf.Items.Add(new Book { Name = "book", Pages = 12 });

            MemoryStream xml = SerialBoost.Instance.Serialize(shelf);
            // FileTransferService finds the root name after the declaration, ended by a space.
            string text = Encoding.UTF8.GetString(xml.ToArray());
            Assert.StartsWith("<?xml", text);
            Assert.StartsWith("<Shelf ", text.Substring(text.IndexOf('<', text.IndexOf('>'))));

            Shelf read = (Shelf)SerialBoost.Instance.Deserialize(typeof(Shelf), xml);
            Assert.Equal("plain", Assert.IsType<Item>(read.Items[0]).Name);
            Assert.Equal(12, Assert.IsType<Book>(read.Items[1]).Pages);
        }

        [Fact]
        public void BinaryRoundTripThroughBoostSerializer()
        {
            Node root = new Node { Weight = 1.5f, Count = -3, Flag = true, Label = "root", Child = new Node { Label = "child" } };

            byte[] bytes = toBinary(root);
            Assert.Equal(new byte[] { 0x3F, 0xC0, 0, 0 }, bytes[0..4]); // 1.5f, big-endian

            Node read = (Node)SerialBoost.Instance.getBoostSerializer(typeof(Node)).Deserialize(new EndianBinaryReader(new MemoryStream(bytes)));
            Assert.Equal((1.5f, -3, true, "root"), (read.Weight, read.Count, read.Flag, read.Label));
            Assert.Equal("child", read.Child.Label);
            Assert.Null(read.Child.Child);
        }

        [Fact]
        public void ArchetypeComesFromPackageOnlyWhenUsePackages()
        {
            string root = Path.Combine(Path.GetTempPath(), "serialboost-" + Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(Path.Combine(root, "Archetypes"));
            File.WriteAllBytes(Path.Combine(root, "Archetypes", "Node.xml"), SerialBoost.Instance.Serialize(new Node { Label = "xml" }).ToArray());
            byte[] packed = toBinary(new Node { Label = "package" });
            using (FileStream file = File.Create(Path.Combine(root, "Archetypes.sbp")))
            {
                EndianBinaryWriter writer = new EndianBinaryWriter(file);
                writer.Write(1);
                writer.Write(root + "/Archetypes/Node.xml");
                writer.Write(packed.Length);
                file.Write(packed, 0, packed.Length);
            }
            SerialBoost.Instance.LoadArchetypePackages(root);
            // Spelled as the game's code spells paths: backslashes, another case.
            string archetype = (root + @"\archetypes\node.XML").Replace('/', '\\').ToUpperInvariant();

            SerialBoost.Instance.UsePackages = true;
            Assert.Equal("package", ((Node)SerialBoost.Instance.Deserialize(false, typeof(Node), archetype)).Label);
            // checkUnpackaged: an unpackaged file that exists comes first.
            Assert.Equal("xml", ((Node)SerialBoost.Instance.Deserialize(true, typeof(Node), archetype)).Label);
            SerialBoost.Instance.UsePackages = false;
            Assert.Equal("xml", ((Node)SerialBoost.Instance.Deserialize(false, typeof(Node), archetype)).Label);
            Directory.Delete(root, true);
        }

        [Fact]
        public void NestedTypeNamesResolveWithDotOrPlus()
        {
            Assert.Equal(typeof(Node), AssemblyIndexer.Instance.GetTypeFromAssemblies("MelmeVan.Tests.Serialization.SerialBoostTests.Node"));
            Assert.Equal(typeof(Node), AssemblyIndexer.Instance.GetTypeFromAssemblies("MelmeVan.Tests.Serialization.SerialBoostTests+Node"));
            Assert.Null(AssemblyIndexer.Instance.GetTypeFromAssemblies("MelmeVan.Tests.Serialization.NoSuchType"));
        }
    }
}
