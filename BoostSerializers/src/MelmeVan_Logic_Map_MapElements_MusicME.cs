/*
 * Converts a MusicME map element to and from a flat binary stream. CreateInstance supplies an
 * empty object, SerializeInner writes its fields one after another with no field names or
 * per-field lengths, and DeserializeInner reads them back onto a given object in exactly that
 * order. Since nothing in the stream identifies a field, the write and read sequences must stay in
 * lockstep: a field added, removed or moved on one side only shifts every later value. The shared
 * placement data (location, scale, rotation, components, ID, layer, map data, waypoint, active
 * flag) comes first, then the distance and score fields of this type.
 */
namespace BoostSerializers {
    using System;
    
    
    public class MelmeVan_Logic_Map_MapElements_MusicME : global::Tomahawk.Serialization.SerialBoost.BoostSerializer {
        
        /// <summary>
        /// Full name of the type that CreateInstance builds and this serializer handles;
        /// ShortTypeName is its last segment.
        /// </summary>
        public override string TypeName {
            get {
                return "MelmeVan.Logic.Map.MapElements.MusicME";
            }
        }
        
        public override string ShortTypeName {
            get {
                return "MusicME";
            }
        }
        
        public override object CreateInstance() {
            return new global::MelmeVan.Logic.Map.MapElements.MusicME();
        }
        
        /// <summary>
        /// Serialize adds nothing to SerializeInner, so both produce the same bytes.
        /// </summary>
        public override void Serialize(object obj2Serialize, global::Tomahawk.Serialization.SerialBoost.IO.EndianBinaryWriter writer) {
            this.SerializeInner(obj2Serialize, writer);
        }
        
        public override void SerializeInner(object obj2Serialize, global::Tomahawk.Serialization.SerialBoost.IO.EndianBinaryWriter writer) {
            // With as, an object of another type becomes null, and the first field access below
            // throws NullReferenceException.
            global::MelmeVan.Logic.Map.MapElements.MusicME obj = (obj2Serialize as global::MelmeVan.Logic.Map.MapElements.MusicME);
            writer.Write(obj.DefaultLocation.X);
            writer.Write(obj.DefaultLocation.Y);
            writer.Write(obj.DefaultLocation.Z);
            writer.Write(obj.DefaultScale.X);
            writer.Write(obj.DefaultScale.Y);
            writer.Write(obj.DefaultScale.Z);
            // Rotation is written as X, Y, Z, then W, the order DeserializeInner reads the four
            // values back.
            writer.Write(obj.DefaultRotation.X);
            writer.Write(obj.DefaultRotation.Y);
            writer.Write(obj.DefaultRotation.Z);
            writer.Write(obj.DefaultRotation.W);
            // Presence flag for the list. A null list writes only false. Otherwise true is
            // followed by the count and each item, so two components give true, 2, then two
            // entries.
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
                    // Disposing in finally releases the enumerator even if writing an item throws.
                    enumerator.Dispose();
                }
            }
            // A null ID is written as an empty string, so it reads back as "" rather than null;
            // InitialWayPoint below behaves the same way.
            writer.Write(((obj.ID != null) 
                        ? obj.ID
                        : ""));
            // The enum is written as its integer value. DeserializeInner casts that integer
            // straight back without checking that it names a defined member.
            writer.Write(((int)(obj.Layer)));
            writer.Write(obj.MapOrientation);
            writer.Write(obj.MapSize);
            writer.Write(obj.MapPosition.x);
            writer.Write(obj.MapPosition.y);
            writer.Write(((obj.InitialWayPoint != null) 
                        ? obj.InitialWayPoint
                        : ""));
            writer.Write(obj.Active);
            writer.Write(obj.ThreesholdDistance);
            writer.Write(((int)(obj.SoundID)));
        }
        
        /// <summary>
        /// Every field read here overwrites what targetObj held before, in the same order
        /// SerializeInner wrote them.
        /// </summary>
        public override void DeserializeInner(global::Tomahawk.Serialization.SerialBoost.IO.EndianBinaryReader reader, object targetObj) {
            global::MelmeVan.Logic.Map.MapElements.MusicME obj = (targetObj as global::MelmeVan.Logic.Map.MapElements.MusicME);
            obj.DefaultLocation.X = reader.ReadSingle();
            obj.DefaultLocation.Y = reader.ReadSingle();
            obj.DefaultLocation.Z = reader.ReadSingle();
            obj.DefaultScale.X = reader.ReadSingle();
            obj.DefaultScale.Y = reader.ReadSingle();
            obj.DefaultScale.Z = reader.ReadSingle();
            // The rotation is built in a local and assigned whole. Writing X on
            // obj.DefaultRotation directly would only change a returned copy if DefaultRotation is
            // a property, and would not compile.
            Microsoft.Xna.Framework.Quaternion defaultRotation = new Microsoft.Xna.Framework.Quaternion();
            defaultRotation.X = reader.ReadSingle();
            defaultRotation.Y = reader.ReadSingle();
            defaultRotation.Z = reader.ReadSingle();
            defaultRotation.W = reader.ReadSingle();
            obj.DefaultRotation = defaultRotation;
            // A false flag leaves Components null, matching a null list on write. With true, a new
            // list is created and the loop runs count times, so a count of 0 or below gives an
            // empty list.
            if (reader.ReadBoolean()) {
                obj.Components = new global::Tomahawk.Serialization.SerialBoost.SerializableList<global::Tomahawk.Runtime.Logic.XComponent>();
                // The count tells the loop how many component entries follow in the stream; it
                // does not check them against the list.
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
            // MapPosition goes through a local and is assigned whole, for the same reason as the
            // rotation.
            global::MelmeVan.Logic.Map.MapElement.PositionStruct MapPositionx = new global::MelmeVan.Logic.Map.MapElement.PositionStruct();
            MapPositionx.x = reader.ReadSingle();
            MapPositionx.y = reader.ReadSingle();
            obj.MapPosition = MapPositionx;
            obj.InitialWayPoint = reader.ReadString();
            obj.Active = reader.ReadBoolean();
            obj.ThreesholdDistance = reader.ReadSingle();
            // SoundID comes back as a raw cast from Int32, so it holds whatever integer was
            // stored.
            obj.SoundID = ((global::MelmeVan.Logic.MelmeVanManager.MusicScores)(reader.ReadInt32()));
        }
    }
}
