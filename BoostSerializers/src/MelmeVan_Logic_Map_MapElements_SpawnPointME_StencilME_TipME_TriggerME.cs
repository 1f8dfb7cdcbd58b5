/*
 * Converts four kinds of map element (spawn points, stencils, tips and triggers) to and from a
 * binary stream, with one BoostSerializer subclass for each kind. In each class, SerializeInner
 * writes fields in a fixed order and DeserializeInner reads them back in exactly that order into
 * an existing object. No field names, tags or lengths for the object as a whole are written, so
 * the order of reads and writes is the whole format contract. All four share a leading block:
 * location, scale, rotation, an optional component list, then ID, layer and map placement. Each
 * type's own fields follow that block.
 */
using MelmeVan.Logic.Map;
using MelmeVan.Logic.Map.MapElements;
using MelmeVan.Logic.Pawns;
using Microsoft.Xna.Framework;
using System;
using System.Linq;
using Tomahawk.Serialization.SerialBoost;
using Tomahawk.Serialization.SerialBoost.IO;

namespace BoostSerializers
{
    /// <summary>
    /// Handles SpawnPointME objects, which add a movement direction, a starting time and an anchor
    /// after the shared block.
    /// </summary>
    public class MelmeVan_Logic_Map_MapElements_SpawnPointME : BoostSerializer
    {

        public override string TypeName
        {
            get
            {
                // Fixed full type name that this serializer reports for the type it handles.
                return "MelmeVan.Logic.Map.MapElements.SpawnPointME";
            }
        }

        public override string ShortTypeName
        {
            get
            {
                // Fixed short form of the same type name.
                return "SpawnPointME";
            }
        }

        public override object CreateInstance()
        {
            // Returns a fresh, default-constructed element; none of its fields are read from the
            // stream here.
            return new SpawnPointME();
        }

        public override void Serialize(object obj2Serialize, EndianBinaryWriter writer)
        {
            // Adds no header or type marker of its own, so the bytes written are exactly those of
            // SerializeInner.
            this.SerializeInner(obj2Serialize, writer);
        }

        public override void SerializeInner(object obj2Serialize, EndianBinaryWriter writer)
        {
            // The as cast yields null for any other type, and the next line then throws a
            // NullReferenceException instead of writing a partial record.
            var source = obj2Serialize as SpawnPointME;
            // Ten floats open every record in this file: location X, Y, Z, then scale X, Y, Z,
            // then rotation X, Y, Z, W. DeserializeInner reads them in this same order.
            writer.Write(source.DefaultLocation.X);
            writer.Write(source.DefaultLocation.Y);
            writer.Write(source.DefaultLocation.Z);
            writer.Write(source.DefaultScale.X);
            writer.Write(source.DefaultScale.Y);
            writer.Write(source.DefaultScale.Z);
            writer.Write(source.DefaultRotation.X);
            writer.Write(source.DefaultRotation.Y);
            writer.Write(source.DefaultRotation.Z);
            writer.Write(source.DefaultRotation.W);

            //SERIALIZANDO LA LISTA DE COMPONENTES
            if (source.Components != null)
                writer.Write(true);
            else if (source.Components == null)
                writer.Write(false);

            // The component list is a presence flag, then a count and the items. A list of two
            // components writes true, 2 and two object fields. A null list writes only false, with
            // no count, which is why the reader checks the flag before reading a count.
            if (source.Components != null)
            {
                writer.Write(source.Components.Count);
                foreach (var component in source.Components)
                {
                    // Each component goes through the base class's object-field writer, typed as
                    // XComponent, so nested component data is encoded there and not in this file.
                    base.SerializeObjectField<Tomahawk.Runtime.Logic.XComponent>(writer, component);
                }
            }

            // A null ID is written as an empty string, so after a round trip a null ID comes back
            // as "" and not as null.
            writer.Write((source.ID != null) ? source.ID : "");
            // The layer enum is stored as its underlying int and restored by a cast in
            // DeserializeInner.
            writer.Write((int)(source.Layer));
            writer.Write(source.MapOrientation);
            writer.Write(source.MapSize);
            // The map position is stored as two floats, x before y.
            writer.Write(source.MapPosition.x);
            writer.Write(source.MapPosition.y);
            // InitialWayPoint gets the same null-to-empty substitution as ID, so null does not
            // survive a round trip.
            writer.Write((source.InitialWayPoint != null) ? source.InitialWayPoint : "");
            writer.Write(source.Active);

            // Fields from here on belong only to spawn points. They must stay after Active,
            // because the shared block is read first.
            writer.Write((int)(source.StartMovementDirection));
            writer.Write(source.StartingTime);
            // Read back with ReadInt32, so the value written here must stay int-sized or every
            // later read in the stream shifts.
            writer.Write(source.Anchor);
        }

        public override void DeserializeInner(EndianBinaryReader reader, object targetObj)
        {
            // Reads fields in exactly the order SerializeInner wrote them, and overwrites every
            // field of that sequence on the target.
            var target = targetObj as SpawnPointME;
            target.DefaultLocation.X = reader.ReadSingle();
            target.DefaultLocation.Y = reader.ReadSingle();
            target.DefaultLocation.Z = reader.ReadSingle();
            target.DefaultScale.X = reader.ReadSingle();
            target.DefaultScale.Y = reader.ReadSingle();
            target.DefaultScale.Z = reader.ReadSingle();
            // The rotation is assembled in a local quaternion and then assigned in one step,
            // rather than through its components as location and scale are.
            var quat = new Microsoft.Xna.Framework.Quaternion();
            quat.X = reader.ReadSingle();
            quat.Y = reader.ReadSingle();
            quat.Z = reader.ReadSingle();
            quat.W = reader.ReadSingle();
            target.DefaultRotation = quat;

            //DESERIALIZANDO LA LISTA DE COMPONENTES
            if (reader.ReadBoolean())
            {
                // A new list replaces any list the target already had, so components from before
                // deserialization are discarded, not merged.
                target.Components = new SerializableList<Tomahawk.Runtime.Logic.XComponent>();
                int numElements = reader.ReadInt32();
                // A count of zero or a negative count skips the loop and leaves an empty, non-null
                // list. Only a false presence flag gives a null list.
                while (numElements > 0)
                {
                    var component = base.DeserializeObjectField<Tomahawk.Runtime.Logic.XComponent>(reader);
                    target.Components.Add(component);
                    numElements--;
                }
            }
            else
            {
                // Mirrors the writer: a false flag means a null list was written, so no count
                // follows in the stream.
                target.Components = null;
            }

            target.ID = reader.ReadString();
            target.Layer = (MapElement.MapLayers)reader.ReadInt32();
            target.MapOrientation = reader.ReadSingle();
            target.MapSize = reader.ReadSingle();
            // Like the rotation, the position is built in a local struct and assigned whole.
            var pos = new MapElement.PositionStruct();
            pos.x = reader.ReadSingle();
            pos.y = reader.ReadSingle();
            target.MapPosition = pos;
            target.InitialWayPoint = reader.ReadString();
            target.Active = reader.ReadBoolean();

            // An int cast to an enum is not range-checked in C#, so any stored number is accepted
            // as a direction, even one with no named member.
            target.StartMovementDirection = (PlayerPawn.AutoMovementDirections)reader.ReadInt32();
            target.StartingTime = reader.ReadSingle();
            // Last read for a spawn point, matching the last write in SerializeInner.
            target.Anchor = reader.ReadInt32();
        }
    }

    /// <summary>
    /// Handles StencilME objects, which have no fields beyond the shared block. A stencil record
    /// ends right after the Active flag.
    /// </summary>
    public class MelmeVan_Logic_Map_MapElements_StencilME : BoostSerializer
    {
        public override string TypeName
        {
            get
            {
                return "MelmeVan.Logic.Map.MapElements.StencilME";
            }
        }

        public override string ShortTypeName
        {
            get
            {
                return "StencilME";
            }
        }

        public override object CreateInstance()
        {
            // Returns a fresh, default-constructed stencil; none of its fields are read from the
            // stream here.
            return new StencilME();
        }

        public override void Serialize(object obj2Serialize, EndianBinaryWriter writer)
        {
            this.SerializeInner(obj2Serialize, writer);
        }

        public override void SerializeInner(object obj2Serialize, EndianBinaryWriter writer)
        {
            // Same cast behaviour as the other serializers: a wrong object type makes the next
            // line throw.
            var source = obj2Serialize as StencilME;
            writer.Write(source.DefaultLocation.X);
            writer.Write(source.DefaultLocation.Y);
            writer.Write(source.DefaultLocation.Z);
            writer.Write(source.DefaultScale.X);
            writer.Write(source.DefaultScale.Y);
            writer.Write(source.DefaultScale.Z);
            writer.Write(source.DefaultRotation.X);
            writer.Write(source.DefaultRotation.Y);
            writer.Write(source.DefaultRotation.Z);
            writer.Write(source.DefaultRotation.W);

            //SERIALIZANDO LA LISTA DE COMPONENTES
            if (source.Components != null)
                writer.Write(true);
            else if (source.Components == null)
                writer.Write(false);

            // Same component-list encoding as for spawn points: a presence flag, then a count and
            // the items only when the list is not null.
            if (source.Components != null)
            {
                writer.Write(source.Components.Count);
                foreach (var component in source.Components)
                {
                    base.SerializeObjectField<Tomahawk.Runtime.Logic.XComponent>(writer, component);
                }
            }

            writer.Write((source.ID != null) ? source.ID : "");
            writer.Write((int)(source.Layer));
            writer.Write(source.MapOrientation);
            writer.Write(source.MapSize);
            writer.Write(source.MapPosition.x);
            writer.Write(source.MapPosition.y);
            writer.Write((source.InitialWayPoint != null) ? source.InitialWayPoint : "");
            // Active is the final field of a stencil record, and DeserializeInner stops after
            // reading it.
            writer.Write(source.Active);
        }

        public override void DeserializeInner(EndianBinaryReader reader, object targetObj)
        {
            var target = targetObj as StencilME;
            target.DefaultLocation.X = reader.ReadSingle();
            target.DefaultLocation.Y = reader.ReadSingle();
            target.DefaultLocation.Z = reader.ReadSingle();
            target.DefaultScale.X = reader.ReadSingle();
            target.DefaultScale.Y = reader.ReadSingle();
            target.DefaultScale.Z = reader.ReadSingle();
            var quat = new Microsoft.Xna.Framework.Quaternion();
            quat.X = reader.ReadSingle();
            quat.Y = reader.ReadSingle();
            quat.Z = reader.ReadSingle();
            quat.W = reader.ReadSingle();
            target.DefaultRotation = quat;

            //DESERIALIZANDO LA LISTA DE COMPONENTES
            if (reader.ReadBoolean())
            {
                // As for spawn points, this replaces any existing component list on the target.
                target.Components = new SerializableList<Tomahawk.Runtime.Logic.XComponent>();
                int numElements = reader.ReadInt32();
                while (numElements > 0)
                {
                    var component = base.DeserializeObjectField<Tomahawk.Runtime.Logic.XComponent>(reader);
                    target.Components.Add(component);
                    numElements--;
                }
            }
            else
            {
                target.Components = null;
            }

            target.ID = reader.ReadString();
            target.Layer = (MapElement.MapLayers)reader.ReadInt32();
            target.MapOrientation = reader.ReadSingle();
            target.MapSize = reader.ReadSingle();
            var pos = new MapElement.PositionStruct();
            pos.x = reader.ReadSingle();
            pos.y = reader.ReadSingle();
            target.MapPosition = pos;
            // Null InitialWayPoint values were written as "", so this read never restores null.
            target.InitialWayPoint = reader.ReadString();
            target.Active = reader.ReadBoolean();
        }
    }

    /// <summary>
    /// Handles TipME objects, which append three strings, a distance and a tip name after the
    /// shared block.
    /// </summary>
    public class MelmeVan_Logic_Map_MapElements_TipME : BoostSerializer
    {
        public override string TypeName
        {
            get
            {
                return "MelmeVan.Logic.Map.MapElements.TipME";
            }
        }

        public override string ShortTypeName
        {
            get
            {
                return "TipME";
            }
        }

        public override object CreateInstance()
        {
            // Returns a fresh, default-constructed tip; none of its fields are read from the
            // stream here.
            return new TipME();
        }

        public override void Serialize(object obj2Serialize, EndianBinaryWriter writer)
        {
            this.SerializeInner(obj2Serialize, writer);
        }

        public override void SerializeInner(object obj2Serialize, EndianBinaryWriter writer)
        {
            // Same cast behaviour as the other serializers: a wrong object type makes the next
            // line throw.
            var source = obj2Serialize as TipME;
            writer.Write(source.DefaultLocation.X);
            writer.Write(source.DefaultLocation.Y);
            writer.Write(source.DefaultLocation.Z);
            writer.Write(source.DefaultScale.X);
            writer.Write(source.DefaultScale.Y);
            writer.Write(source.DefaultScale.Z);
            writer.Write(source.DefaultRotation.X);
            writer.Write(source.DefaultRotation.Y);
            writer.Write(source.DefaultRotation.Z);
            writer.Write(source.DefaultRotation.W);

            //SERIALIZANDO LA LISTA DE COMPONENTES
            if (source.Components != null)
                writer.Write(true);
            else if (source.Components == null)
                writer.Write(false);

            // Same component-list encoding as for the other element types.
            if (source.Components != null)
            {
                writer.Write(source.Components.Count);
                foreach (var component in source.Components)
                {
                    base.SerializeObjectField<Tomahawk.Runtime.Logic.XComponent>(writer, component);
                }
            }

            writer.Write((source.ID != null) ? source.ID : "");
            writer.Write((int)(source.Layer));
            writer.Write(source.MapOrientation);
            writer.Write(source.MapSize);
            writer.Write(source.MapPosition.x);
            writer.Write(source.MapPosition.y);
            writer.Write((source.InitialWayPoint != null) ? source.InitialWayPoint : "");
            writer.Write(source.Active);
            // Each tip-specific string gets the same null-to-empty substitution, so SpriteId,
            // Animation, Effect and TipName come back as "" when they were null.
            writer.Write((source.SpriteId != null) ? source.SpriteId : "");
            writer.Write((source.Animation != null) ? source.Animation : "");
            writer.Write((source.Effect != null) ? source.Effect : "");
            // Read back with ReadSingle, so this value must stay a four-byte float for the
            // following TipName read to line up.
            writer.Write(source.ThreesholdDistance);
            // TipName is the final field of a tip record.
            writer.Write((source.TipName != null) ? source.TipName : "");
        }

        public override void DeserializeInner(EndianBinaryReader reader, object targetObj)
        {
            var target = targetObj as TipME;
            target.DefaultLocation.X = reader.ReadSingle();
            target.DefaultLocation.Y = reader.ReadSingle();
            target.DefaultLocation.Z = reader.ReadSingle();
            target.DefaultScale.X = reader.ReadSingle();
            target.DefaultScale.Y = reader.ReadSingle();
            target.DefaultScale.Z = reader.ReadSingle();
            var quat = new Microsoft.Xna.Framework.Quaternion();
            quat.X = reader.ReadSingle();
            quat.Y = reader.ReadSingle();
            quat.Z = reader.ReadSingle();
            quat.W = reader.ReadSingle();
            target.DefaultRotation = quat;

            //DESERIALIZANDO LA LISTA DE COMPONENTES
            if (reader.ReadBoolean())
            {
                // As for the other types, this replaces any existing component list on the target.
                target.Components = new SerializableList<Tomahawk.Runtime.Logic.XComponent>();
                int numElements = reader.ReadInt32();
                while (numElements > 0)
                {
                    var component = base.DeserializeObjectField<Tomahawk.Runtime.Logic.XComponent>(reader);
                    target.Components.Add(component);
                    numElements--;
                }
            }
            else
            {
                // A false flag restores a null list, and no count is read.
                target.Components = null;
            }

            target.ID = reader.ReadString();
            target.Layer = (MapElement.MapLayers)reader.ReadInt32();
            target.MapOrientation = reader.ReadSingle();
            target.MapSize = reader.ReadSingle();
            var pos = new MapElement.PositionStruct();
            pos.x = reader.ReadSingle();
            pos.y = reader.ReadSingle();
            target.MapPosition = pos;
            target.InitialWayPoint = reader.ReadString();
            target.Active = reader.ReadBoolean();
          
            // The tip-specific fields are read in the order they were written: SpriteId,
            // Animation, Effect, ThreesholdDistance, TipName.
            target.SpriteId = reader.ReadString();
            target.Animation = reader.ReadString();
            target.Effect = reader.ReadString();
            target.ThreesholdDistance = reader.ReadSingle();
            target.TipName = reader.ReadString();
        }
    }

    /// <summary>
    /// Handles TriggerME objects, which append script identifiers, a repeat count, two distances
    /// and an enabled flag after the shared block.
    /// </summary>
    public class MelmeVan_Logic_Map_MapElements_TriggerME : BoostSerializer
    {
        public override string TypeName
        {
            get
            {
                return "MelmeVan.Logic.Map.MapElements.TriggerME";
            }
        }

        public override string ShortTypeName
        {
            get
            {
                return "TriggerME";
            }
        }

        public override object CreateInstance()
        {
            // Returns a fresh, default-constructed trigger; none of its fields are read from the
            // stream here.
            return new TriggerME();
        }

        public override void Serialize(object obj2Serialize, EndianBinaryWriter writer)
        {
            this.SerializeInner(obj2Serialize, writer);
        }

        public override void SerializeInner(object obj2Serialize, EndianBinaryWriter writer)
        {
            // Same cast behaviour as the other serializers: a wrong object type makes the next
            // line throw.
            var source = obj2Serialize as TriggerME;
            writer.Write(source.DefaultLocation.X);

            writer.Write(source.DefaultLocation.Y);
            writer.Write(source.DefaultLocation.Z);
            writer.Write(source.DefaultScale.X);
            writer.Write(source.DefaultScale.Y);
            writer.Write(source.DefaultScale.Z);
            writer.Write(source.DefaultRotation.X);
            writer.Write(source.DefaultRotation.Y);
            writer.Write(source.DefaultRotation.Z);
            writer.Write(source.DefaultRotation.W);

            //SERIALIZANDO LA LISTA DE COMPONENTES
            if (source.Components != null) 
                writer.Write(true);
            else if (source.Components == null)
                writer.Write(false);

            // Same component-list encoding as for the other element types.
            if (source.Components != null)
            {
                writer.Write(source.Components.Count);
                foreach (var component in source.Components)
                {
                    base.SerializeObjectField<Tomahawk.Runtime.Logic.XComponent>(writer, component);
                }
            }

            writer.Write((source.ID != null) ? source.ID : "");
            writer.Write((int)(source.Layer));
            writer.Write(source.MapOrientation);
            writer.Write(source.MapSize);
            writer.Write(source.MapPosition.x);
            writer.Write(source.MapPosition.y);
            writer.Write((source.InitialWayPoint != null) ? source.InitialWayPoint : "");
            // The shared Active flag is written here, and the trigger's separate Enabled flag
            // comes last. The two are distinct fields in the stream and must not be swapped.
            writer.Write(source.Active);

            // Null script path and ID are written as "", so they come back as empty strings.
            writer.Write((source.ScriptPath != null) ? source.ScriptPath : "");
            writer.Write((source.ScriptID != null) ? source.ScriptID : "");
            // Read back with ReadInt32, so RepeatTimes must keep an int-sized encoding.
            writer.Write(source.RepeatTimes);
            // XDistance then YDistance, both read back as floats in this order.
            writer.Write(source.XDistance);
            writer.Write(source.YDistance);
            writer.Write(source.Enabled);
        }

        public override void DeserializeInner(EndianBinaryReader reader, object targetObj)
        {
            var target = targetObj as TriggerME;
            target.DefaultLocation.X = reader.ReadSingle();
            target.DefaultLocation.Y = reader.ReadSingle();
            target.DefaultLocation.Z = reader.ReadSingle();
            target.DefaultScale.X = reader.ReadSingle();
            target.DefaultScale.Y = reader.ReadSingle();
            target.DefaultScale.Z = reader.ReadSingle();
            var quat = new Microsoft.Xna.Framework.Quaternion();
            quat.X = reader.ReadSingle();
            quat.Y = reader.ReadSingle();
            quat.Z = reader.ReadSingle();
            quat.W = reader.ReadSingle();
            target.DefaultRotation = quat;

            //DESERIALIZANDO LA LISTA DE COMPONENTES
            if (reader.ReadBoolean())
            {
                // As for the other types, this replaces any existing component list on the target.
                target.Components = new SerializableList<Tomahawk.Runtime.Logic.XComponent>();
                int numElements = reader.ReadInt32();
                // A count of zero or less leaves an empty list instead of a null one.
                while (numElements > 0)
                {
                    var component = base.DeserializeObjectField<Tomahawk.Runtime.Logic.XComponent>(reader);
                    target.Components.Add(component);
                    numElements--;
                }
            }
            else
            {
                target.Components = null;
            }

            target.ID = reader.ReadString();
            target.Layer = (MapElement.MapLayers)reader.ReadInt32();
            target.MapOrientation = reader.ReadSingle();
            target.MapSize = reader.ReadSingle();
            var pos = new MapElement.PositionStruct();
            pos.x = reader.ReadSingle();
            pos.y = reader.ReadSingle();
            target.MapPosition = pos;
            target.InitialWayPoint = reader.ReadString();
            target.Active = reader.ReadBoolean();

            // The trigger-specific fields follow Active in the same order SerializeInner wrote
            // them.
            target.ScriptPath = reader.ReadString();
            target.ScriptID = reader.ReadString();
            target.RepeatTimes = reader.ReadInt32();
            target.XDistance = reader.ReadSingle();
            target.YDistance = reader.ReadSingle();
            // Enabled is the final field of a trigger record.
            target.Enabled = reader.ReadBoolean();
        }
    }
}
