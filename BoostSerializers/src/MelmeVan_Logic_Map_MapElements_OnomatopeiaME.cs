/*
 * Writes an OnomatopeiaME map element as an untagged sequence of binary values and reads it back
 * in the same order. CreateInstance makes the empty object, SerializeInner emits the fields, and
 * DeserializeInner assigns them onto a supplied instance. The stream first holds the common
 * placement block (location, scale, rotation, component list, ID, layer, map orientation, size and
 * position, waypoint, active flag), then sprite, animation and effect names, collision size,
 * timing values and an Int32 level. Because the stream carries no field markers, any change to one
 * method's order has to be made in the other.
 */
namespace BoostSerializers {
    using System;
    
    
    public class MelmeVan_Logic_Map_MapElements_OnomatopeiaME : global::Tomahawk.Serialization.SerialBoost.BoostSerializer {
        
        /// <summary>
        /// Full name of the type CreateInstance returns; ShortTypeName holds its unqualified form.
        /// </summary>
        public override string TypeName {
            get {
                return "MelmeVan.Logic.Map.MapElements.OnomatopeiaME";
            }
        }
        
        public override string ShortTypeName {
            get {
                return "OnomatopeiaME";
            }
        }
        
        public override object CreateInstance() {
            return new global::MelmeVan.Logic.Map.MapElements.OnomatopeiaME();
        }
        
        /// <summary>
        /// Serialize forwards straight to SerializeInner, so both write identical output.
        /// </summary>
        public override void Serialize(object obj2Serialize, global::Tomahawk.Serialization.SerialBoost.IO.EndianBinaryWriter writer) {
            this.SerializeInner(obj2Serialize, writer);
        }
        
        public override void SerializeInner(object obj2Serialize, global::Tomahawk.Serialization.SerialBoost.IO.EndianBinaryWriter writer) {
            // A non-matching object becomes null through as, and reading its first field then
            // throws NullReferenceException.
            global::MelmeVan.Logic.Map.MapElements.OnomatopeiaME obj = (obj2Serialize as global::MelmeVan.Logic.Map.MapElements.OnomatopeiaME);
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
            // The boolean records whether Components exists. For a null list only false is
            // written. For a list of three, the output is true, 3, and then three component
            // entries written by SerializeObjectField.
            writer.Write((obj.Components != null));
            global::Tomahawk.Runtime.Logic.XComponent current;
            if ((obj.Components != null)) {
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
                    // The finally block disposes the enumerator even when serializing a component
                    // throws.
                    enumerator.Dispose();
                }
            }
            // Null strings are replaced by "", here and for InitialWayPoint, SpriteId, Animation
            // and Effect, so none of them can be null after a round trip.
            writer.Write(((obj.ID != null) 
                        ? obj.ID
                        : ""));
            // Layer is stored as its underlying integer.
            writer.Write(((int)(obj.Layer)));
            writer.Write(obj.MapOrientation);
            writer.Write(obj.MapSize);
            writer.Write(obj.MapPosition.x);
            writer.Write(obj.MapPosition.y);
            writer.Write(((obj.InitialWayPoint != null) 
                        ? obj.InitialWayPoint
                        : ""));
            writer.Write(obj.Active);
            writer.Write(((obj.SpriteId != null) 
                        ? obj.SpriteId
                        : ""));
            writer.Write(((obj.Animation != null) 
                        ? obj.Animation
                        : ""));
            writer.Write(((obj.Effect != null) 
                        ? obj.Effect
                        : ""));
            writer.Write(obj.CollisionWidth);
            writer.Write(obj.CollisionHeight);
            writer.Write(obj.IsDelayable);
            writer.Write(obj.VisibleDuration);
            writer.Write(obj.InvisibleDuration);
            writer.Write(obj.StartupDelay);
            // FrecuencyLevel is the last value, and DeserializeInner reads it with ReadInt32.
            writer.Write(obj.FrecuencyLevel);
        }
        
        /// <summary>
        /// Reads the values in the same order SerializeInner wrote them, replacing each field of
        /// targetObj.
        /// </summary>
        public override void DeserializeInner(global::Tomahawk.Serialization.SerialBoost.IO.EndianBinaryReader reader, object targetObj) {
            global::MelmeVan.Logic.Map.MapElements.OnomatopeiaME obj = (targetObj as global::MelmeVan.Logic.Map.MapElements.OnomatopeiaME);
            obj.DefaultLocation.X = reader.ReadSingle();
            obj.DefaultLocation.Y = reader.ReadSingle();
            obj.DefaultLocation.Z = reader.ReadSingle();
            obj.DefaultScale.X = reader.ReadSingle();
            obj.DefaultScale.Y = reader.ReadSingle();
            obj.DefaultScale.Z = reader.ReadSingle();
            // The quaternion is filled in a local and then assigned. If DefaultRotation is a
            // property, setting its X directly would act on a temporary copy and would not
            // compile.
            Microsoft.Xna.Framework.Quaternion defaultRotation = new Microsoft.Xna.Framework.Quaternion();
            defaultRotation.X = reader.ReadSingle();
            defaultRotation.Y = reader.ReadSingle();
            defaultRotation.Z = reader.ReadSingle();
            defaultRotation.W = reader.ReadSingle();
            obj.DefaultRotation = defaultRotation;
            // When the flag is false, Components is set to null instead of an empty list. When it
            // is true, the loop counts down from the stored count, so zero or a negative count
            // leaves the new list empty.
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
            // Any integer is cast to MapLayers without a range check.
            obj.Layer = ((global::MelmeVan.Logic.Map.MapElement.MapLayers)(reader.ReadInt32()));
            obj.MapOrientation = reader.ReadSingle();
            obj.MapSize = reader.ReadSingle();
            // MapPosition is built in a local and assigned in one step, like the rotation.
            global::MelmeVan.Logic.Map.MapElement.PositionStruct MapPositionx = new global::MelmeVan.Logic.Map.MapElement.PositionStruct();
            MapPositionx.x = reader.ReadSingle();
            MapPositionx.y = reader.ReadSingle();
            obj.MapPosition = MapPositionx;
            obj.InitialWayPoint = reader.ReadString();
            obj.Active = reader.ReadBoolean();
            // The three name strings come back in the same order they were written: sprite,
            // animation, effect.
            obj.SpriteId = reader.ReadString();
            obj.Animation = reader.ReadString();
            obj.Effect = reader.ReadString();
            obj.CollisionWidth = reader.ReadSingle();
            obj.CollisionHeight = reader.ReadSingle();
            obj.IsDelayable = reader.ReadBoolean();
            obj.VisibleDuration = reader.ReadSingle();
            obj.InvisibleDuration = reader.ReadSingle();
            obj.StartupDelay = reader.ReadSingle();
            obj.FrecuencyLevel = reader.ReadInt32();
        }
    }
}
