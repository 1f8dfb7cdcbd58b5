/*
 * Handles binary conversion of a ScenaryME map element. CreateInstance provides a blank instance,
 * SerializeInner writes its fields back to back, and DeserializeInner restores them onto a target
 * object by reading in the identical sequence. The layout is the common placement block (location,
 * scale, quaternion rotation, optional component list, ID, layer, orientation, size, map position,
 * waypoint, active flag), followed by three strings for sprite, animation and effect. No field
 * markers are stored, so both methods must list the fields in the same order with matching reader
 * and writer types.
 */
namespace BoostSerializers {
    using System;
    
    
    public class MelmeVan_Logic_Map_MapElements_ScenaryME : global::Tomahawk.Serialization.SerialBoost.BoostSerializer {
        
        /// <summary>
        /// Fully qualified name of the type constructed by CreateInstance; ShortTypeName is the
        /// bare class name.
        /// </summary>
        public override string TypeName {
            get {
                return "MelmeVan.Logic.Map.MapElements.ScenaryME";
            }
        }
        
        public override string ShortTypeName {
            get {
                return "ScenaryME";
            }
        }
        
        public override object CreateInstance() {
            return new global::MelmeVan.Logic.Map.MapElements.ScenaryME();
        }
        
        /// <summary>
        /// No extra framing is added here; Serialize emits exactly what SerializeInner does.
        /// </summary>
        public override void Serialize(object obj2Serialize, global::Tomahawk.Serialization.SerialBoost.IO.EndianBinaryWriter writer) {
            this.SerializeInner(obj2Serialize, writer);
        }
        
        public override void SerializeInner(object obj2Serialize, global::Tomahawk.Serialization.SerialBoost.IO.EndianBinaryWriter writer) {
            // The as cast yields null for any other type, and the next line then fails with
            // NullReferenceException.
            global::MelmeVan.Logic.Map.MapElements.ScenaryME obj = (obj2Serialize as global::MelmeVan.Logic.Map.MapElements.ScenaryME);
            writer.Write(obj.DefaultLocation.X);
            writer.Write(obj.DefaultLocation.Y);
            writer.Write(obj.DefaultLocation.Z);
            writer.Write(obj.DefaultScale.X);
            writer.Write(obj.DefaultScale.Y);
            writer.Write(obj.DefaultScale.Z);
            writer.Write(obj.DefaultRotation.X);
            writer.Write(obj.DefaultRotation.Y);
            writer.Write(obj.DefaultRotation.Z);
            writer.Write(obj.DefaultRotation.W);
            // A single boolean decides whether a count and items follow. A null list is written as
            // false alone. An empty list is written as true followed by a count of 0, which reads
            // back as an empty list, not null.
            writer.Write((obj.Components != null));
            global::Tomahawk.Runtime.Logic.XComponent current;
            if ((obj.Components != null)) {
                // The count is written before the items so the reader knows how many entries to
                // consume.
                writer.Write(obj.Components.Count);
                global::System.Collections.Generic.List<global::Tomahawk.Runtime.Logic.XComponent>.Enumerator enumerator = obj.Components.GetEnumerator();
                try {
                    for (
                    ; enumerator.MoveNext(); 
                    ) {
                        current = enumerator.Current;
                        this.SerializeObjectField<global::Tomahawk.Runtime.Logic.XComponent>(writer, current);
                    }
                }
                finally {
                    // The enumerator is disposed in finally, so it is released even if an item
                    // write throws.
                    enumerator.Dispose();
                }
            }
            // ID, InitialWayPoint, SpriteId, Animation and Effect all fall back to "" when null,
            // so after reading they are never null.
            writer.Write(((obj.ID != null) 
                        ? obj.ID
                        : ""));
            // The layer is cast to int; reading reverses the cast with no validity check.
            writer.Write(((int)(obj.Layer)));
            writer.Write(obj.MapOrientation);
            writer.Write(obj.MapSize);
            writer.Write(obj.MapPosition.x);
            writer.Write(obj.MapPosition.y);
            writer.Write(((obj.InitialWayPoint != null) 
                        ? obj.InitialWayPoint
                        : ""));
            writer.Write(obj.Active);
            // Sprite, animation and effect names close the record.
            writer.Write(((obj.SpriteId != null) 
                        ? obj.SpriteId
                        : ""));
            writer.Write(((obj.Animation != null) 
                        ? obj.Animation
                        : ""));
            writer.Write(((obj.Effect != null) 
                        ? obj.Effect
                        : ""));
        }
        
        /// <summary>
        /// Overwrites each field of targetObj with values read in SerializeInner's order.
        /// </summary>
        public override void DeserializeInner(global::Tomahawk.Serialization.SerialBoost.IO.EndianBinaryReader reader, object targetObj) {
            global::MelmeVan.Logic.Map.MapElements.ScenaryME obj = (targetObj as global::MelmeVan.Logic.Map.MapElements.ScenaryME);
            obj.DefaultLocation.X = reader.ReadSingle();
            obj.DefaultLocation.Y = reader.ReadSingle();
            obj.DefaultLocation.Z = reader.ReadSingle();
            obj.DefaultScale.X = reader.ReadSingle();
            obj.DefaultScale.Y = reader.ReadSingle();
            obj.DefaultScale.Z = reader.ReadSingle();
            // The rotation components go into a local quaternion that is then assigned whole. This
            // avoids writing X on a copy returned by a DefaultRotation property, which would not
            // compile.
            Microsoft.Xna.Framework.Quaternion defaultRotation = new Microsoft.Xna.Framework.Quaternion();
            defaultRotation.X = reader.ReadSingle();
            defaultRotation.Y = reader.ReadSingle();
            defaultRotation.Z = reader.ReadSingle();
            defaultRotation.W = reader.ReadSingle();
            obj.DefaultRotation = defaultRotation;
            // A false flag makes Components null. A true flag creates a new list, reads the count,
            // and adds that many components; a count of 0 or less adds nothing.
            if (reader.ReadBoolean()) {
                obj.Components = new global::Tomahawk.Serialization.SerialBoost.SerializableList<global::Tomahawk.Runtime.Logic.XComponent>();
                int subObjCount0 = reader.ReadInt32();
                for (
                ; (subObjCount0 > 0); 
                ) {
                    global::Tomahawk.Runtime.Logic.XComponent subObj0 = this.DeserializeObjectField<global::Tomahawk.Runtime.Logic.XComponent>(reader);
                    obj.Components.Add(subObj0);
                    subObjCount0 = (subObjCount0 - 1);
                }
            }
            else {
                obj.Components = null;
            }
            obj.ID = reader.ReadString();
            obj.Layer = ((global::MelmeVan.Logic.Map.MapElement.MapLayers)(reader.ReadInt32()));
            obj.MapOrientation = reader.ReadSingle();
            obj.MapSize = reader.ReadSingle();
            // MapPosition is assembled in a local and stored in one assignment, as with the
            // rotation.
            global::MelmeVan.Logic.Map.MapElement.PositionStruct MapPositionx = new global::MelmeVan.Logic.Map.MapElement.PositionStruct();
            MapPositionx.x = reader.ReadSingle();
            MapPositionx.y = reader.ReadSingle();
            obj.MapPosition = MapPositionx;
            obj.InitialWayPoint = reader.ReadString();
            obj.Active = reader.ReadBoolean();
            obj.SpriteId = reader.ReadString();
            obj.Animation = reader.ReadString();
            // Effect is the last value read, matching the last write above.
            obj.Effect = reader.ReadString();
        }
    }
}
