using MelmeVan.Logic.Map;
using MelmeVan.Logic.Map.MapElements;
using MelmeVan.Logic.Pawns;
using MelmeVan.Logic.Scripts.Commands;
using Tomahawk.Serialization.SerialBoost;
using Xunit;

namespace MelmeVan.Tests.GameLogic
{
    /// <summary>
    /// A .map archetype (the form in /work/notes/map-format.md) read into the game's Map classes.
    /// </summary>
    public class MapArchetypeTests
    {
        [Fact]
        public void PlainMapReadsIntoMapClasses()
        {
            // As PlayMapGS asks for a map: backslashes, resolved on Linux by SerialBoost.
            Map map = (Map)SerialBoost.Instance.Deserialize(false, typeof(Map), @"Game\Data\PlainMap.map");

            Assert.Equal(3, map.MapElements.Count);
            SpawnPointME spawn = Assert.IsType<SpawnPointME>(map.MapElements[0]);
            Assert.Equal(PlayerPawn.AutoMovementDirections.Right, spawn.StartMovementDirection);
            Assert.Equal(0.2f, spawn.StartingTime);
            Assert.Equal(30, spawn.MapPosition.y);
            Assert.True(spawn.Active);

            CollisionME floor = Assert.IsType<CollisionME>(map.MapElements[1]);
            Assert.Equal(20, floor.CollisionWidth);
            Assert.Equal(1, floor.CollisionHeight);
            Assert.True(floor.IsWalkable);

            TriggerME trigger = Assert.IsType<TriggerME>(map.MapElements[2]);
            Assert.Equal("Hello", trigger.ScriptID);
            Assert.Equal(1, trigger.RepeatTimes);
            Assert.Equal(40, trigger.XDistance);
            Assert.True(trigger.Enabled);

            Assert.Equal(@"MelmeVan.Content\Sprites\Editor.xml", map.SpriteCatalogs[0]);
            Assert.Equal("Hello", Assert.Single(map.ScriptSequences).ID);
            Assert.Equal(3, map.ScriptSequences[0].indexScriptCommand.Count);
            Assert.Equal(1, Assert.IsType<SleepScriptCommand>(map.ScriptSequences[0].indexScriptCommand[1]).Time);
            Assert.True(Assert.IsType<EnablePlayerControlScriptCommand>(map.ScriptSequences[0].indexScriptCommand[2]).Enable);
        }
    }
}
