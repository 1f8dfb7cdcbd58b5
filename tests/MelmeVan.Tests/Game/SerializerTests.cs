/*
 * Checks the generated serializers in the BoostSerializers assembly. SerialBoost must map each
 * concrete one to the type it names. An EndPointME with two components must write and read back
 * field by field through its serializer, with the reader stopping exactly where the writer
 * stopped.
 */
using System;
using System.IO;
using System.Linq;
using System.Reflection;
using MelmeVan.Logic.Map;
using MelmeVan.Logic.Map.Components;
using MelmeVan.Logic.Map.MapElements;
using MelmeVan.Logic.Pawns;
using Tomahawk.Runtime.Logic;
using Tomahawk.Serialization.Reflection;
using Tomahawk.Serialization.SerialBoost;
using Tomahawk.Serialization.SerialBoost.IO;
using Xunit;

namespace MelmeVan.Tests.GameLogic
{
    /// <summary>
    /// The generated binary serializers (002) as SerialBoost finds and uses them.
    /// </summary>
    public class SerializerTests
    {
        [Fact]
        public void EveryBoostSerializerIsFoundForItsType()
        {
            // The first lookup loads BoostSerializers.dll from the program's folder, as in the game.
            SerialBoost.Instance.getBoostSerializer(typeof(EndPointME));
            // Single throws if the assembly was not loaded by the lookup above or is loaded more
            // than once.
            Assembly serializers = AppDomain.CurrentDomain.GetAssemblies().Single(a => a.GetName().Name == "BoostSerializers");
            // Abstract types are skipped because Activator cannot create them.
            Type[] types = serializers.GetTypes().Where(t => !t.IsAbstract && typeof(BoostSerializer).IsAssignableFrom(t)).ToArray();

            Assert.NotEmpty(types);
            foreach (Type type in types)
            {
                // Each serializer is made with its parameterless constructor, and the type it
                // names is resolved through AssemblyIndexer.
                Type target = AssemblyIndexer.Instance.GetTypeFromAssemblies(((IBoostSerializer)Activator.CreateInstance(type)).TypeName);
                // IsType needs the exact serializer type; a derived serializer does not pass.
                Assert.IsType(type, SerialBoost.Instance.getBoostSerializer(target));
            }
        }

        [Fact]
        public void EndPointRoundTripsThroughItsBoostSerializer()
        {
            EndPointME endPoint = new EndPointME();
            endPoint.ID = "End";
            endPoint.Layer = MapElement.MapLayers.ForePlatform;
            endPoint.MapPosition = new MapElement.PositionStruct { x = 380, y = 30 };
            endPoint.Active = true;
            endPoint.FinishingTime = 2;
            endPoint.NextLevel = @"MelmeVan.Content\Archetypes\Maps\map2.map";
            endPoint.EndMovementDirection = PlayerPawn.AutoMovementDirections.Die;
            endPoint.Anchor = 2;
            endPoint.DefaultLocation.Z = 5;
            // A component with no boost serializer is written as an empty type name and read as null.
            endPoint.Components.Add(new XAudioListenerComponent());
            endPoint.Components.Add(new MovementComponent { MovingSpeed = 90 });

            // The same serializer writes and reads, so both sides must agree on field order.
            IBoostSerializer serializer = SerialBoost.Instance.getBoostSerializer(typeof(EndPointME));
            MemoryStream stream = new MemoryStream();
            serializer.Serialize(endPoint, new EndianBinaryWriter(stream));
            stream.Position = 0;
            EndPointME read = (EndPointME)serializer.Deserialize(new EndianBinaryReader(stream));

            // The reader consumed exactly the bytes the writer produced, no more and no fewer.
            Assert.Equal(stream.Length, stream.Position);
            Assert.Equal("End", read.ID);
            Assert.Equal(MapElement.MapLayers.ForePlatform, read.Layer);
            Assert.Equal(380, read.MapPosition.x);
            Assert.Equal(30, read.MapPosition.y);
            Assert.True(read.Active);
            Assert.Equal(2, read.FinishingTime);
            Assert.Equal(endPoint.NextLevel, read.NextLevel);
            Assert.Equal(PlayerPawn.AutoMovementDirections.Die, read.EndMovementDirection);
            Assert.Equal(2, read.Anchor);
            Assert.Equal(5, read.DefaultLocation.Z);
            Assert.Null(read.Components[0]);
            // The second component keeps its place at index 1 and its speed of 90.
            Assert.Equal(90, Assert.IsType<MovementComponent>(read.Components[1]).MovingSpeed);
        }
    }
}
