/*
 * Builds a temporary folder with an XML archetype (PlayTime 1) and a package holding the same path
 * in binary form (PlayTime 2). It then shows which one Deserialize returns under UsePackages and
 * checkUnpackaged. It also checks that reading a SerializableList from empty input ends with an
 * XmlException instead of hanging.
 */
using System;
using System.IO;
using System.Threading.Tasks;
using System.Xml;
using MelmeVan.Logic.Map.MapElements;
using Tomahawk.Serialization.SerialBoost;
using Tomahawk.Serialization.SerialBoost.IO;
using Xunit;

namespace MelmeVan.Tests.Serialization
{
    /// <summary>
    /// The serialization core (004): archetype packages, read through a game type's serializer (002).
    /// </summary>
    public class SerialBoostTests
    {
        [Fact]
        public void ArchetypeComesFromPackageOnlyWhenUsePackages()
        {
            // A new folder per run, so no earlier file can take part.
            string root = Path.Combine(Path.GetTempPath(), "serialboost-" + Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(Path.Combine(root, "Archetypes"));
            File.WriteAllBytes(Path.Combine(root, "Archetypes", "Sound.xml"), SerialBoost.Instance.Serialize(new SoundME { PlayTime = 1 }).ToArray());
            MemoryStream packed = new MemoryStream();
            // The packaged copy has PlayTime 2, so the result shows which source was read.
            SerialBoost.Instance.getBoostSerializer(typeof(SoundME)).Serialize(new SoundME { PlayTime = 2 }, new EndianBinaryWriter(packed));
            using (FileStream file = File.Create(Path.Combine(root, "Archetypes.sbp")))
            {
                EndianBinaryWriter writer = new EndianBinaryWriter(file);
                // The package as written here: an entry count, the archetype path, the byte
                // length, then the serialized bytes.
                writer.Write(1);
                writer.Write(root + "/Archetypes/Sound.xml");
                writer.Write((int)packed.Length);
                packed.WriteTo(file);
            }
            SerialBoost.Instance.LoadArchetypePackages(root);
            // Spelled as the game's code spells paths: backslashes, another case.
            string archetype = (root + @"\archetypes\sound.XML").Replace('/', '\\').ToUpperInvariant();

            SerialBoost.Instance.UsePackages = true;
            // With packages on and no unpackaged check, the packaged copy (2) is returned.
            Assert.Equal(2, ((SoundME)SerialBoost.Instance.Deserialize(false, typeof(SoundME), archetype)).PlayTime);
            // checkUnpackaged: an unpackaged file that exists comes first.
            Assert.Equal(1, ((SoundME)SerialBoost.Instance.Deserialize(true, typeof(SoundME), archetype)).PlayTime);
            SerialBoost.Instance.UsePackages = false;
            // With packages off, the XML file (1) is read.
            Assert.Equal(1, ((SoundME)SerialBoost.Instance.Deserialize(false, typeof(SoundME), archetype)).PlayTime);
            Directory.Delete(root, true);
        }

        [Fact]
        public void AListFailsOnInputWithNoElementLeft()
        {
            // An empty fragment leaves the list no element to read.
            XmlReader reader = XmlReader.Create(new StringReader(""), new XmlReaderSettings { ConformanceLevel = ConformanceLevel.Fragment });
            // Run on a task, so a ReadXml that never returns cannot hang the test run.
            Task read = Task.Run(() => new SerializableList<string>().ReadXml(reader));

            Assert.True(((IAsyncResult)read).AsyncWaitHandle.WaitOne(5000), "ReadXml did not return");
            // Task.Exception is an AggregateException; its inner exception is the one ReadXml
            // threw.
            Assert.IsType<XmlException>(read.Exception.InnerException);
        }
    }
}
