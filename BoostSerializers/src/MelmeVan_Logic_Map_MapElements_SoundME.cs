/*
 * Serializes a SoundME map element into an ordered binary stream and restores it. CreateInstance
 * yields a blank object, SerializeInner writes the fields in a fixed order, and DeserializeInner
 * reads them back in that same order into a given instance. After the placement block shared with
 * the other map elements come the threshold distance, play time, loop flag, SoundID as an integer,
 * volume and lapse. With no per-field tags, a mismatch between the two sequences desynchronizes
 * every value after it.
 */
namespace BoostSerializers {
    using System;
    
    
    public class MelmeVan_Logic_Map_MapElements_SoundME : global::Tomahawk.Serialization.SerialBoost.BoostSerializer {
        
        /// <summary>
        /// Full name of the type this serializer creates and handles; ShortTypeName repeats only
        /// the class name.
        /// </summary>
        public override string TypeName {
            get {
                return "MelmeVan.Logic.Map.MapElements.SoundME";
            }
        }
        
        public override string ShortTypeName {
            get {
                return "SoundME";
            }
        }
        
        public override object CreateInstance() {
            return new global::MelmeVan.Logic.Map.MapElements.SoundME();
        }
        
        /// <summary>
        /// Serialize forwards unchanged to SerializeInner, so both produce the same stream.
        /// </summary>
        public override void Serialize(object obj2Serialize, global::Tomahawk.Serialization.SerialBoost.IO.EndianBinaryWriter writer) {
            this.SerializeInner(obj2Serialize, writer);
        }
        
        public override void SerializeInner(object obj2Serialize, global::Tomahawk.Serialization.SerialBoost.IO.EndianBinaryWriter writer) {
            // An object of another type becomes null through as, so the first field read throws
            // NullReferenceException.
            global::MelmeVan.Logic.Map.MapElements.SoundME obj = (obj2Serialize as global::MelmeVan.Logic.Map.MapElements.SoundME);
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
            // The list is prefixed by a presence flag. A null list writes false and nothing more.
            // A list of one writes true, 1, then that one component.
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
                    // Disposing in finally frees the enumerator even when an item write throws.
                    enumerator.Dispose();
                }
            }
            // A null ID or InitialWayPoint is written as "", so the reader returns an empty string
            // in its place.
            writer.Write(((obj.ID != null) 
                        ? obj.ID
                        : ""));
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
            writer.Write(obj.PlayTime);
            writer.Write(obj.IsLoop);
            // SoundID is written as its integer value, and DeserializeInner casts it back to
            // SoundDefinition without a range check.
            writer.Write(((int)(obj.SoundID)));
            writer.Write(obj.SoundVolume);
            // SoundLapse ends the record, matching the final read below.
            writer.Write(obj.SoundLapse);
        }
        
        /// <summary>
        /// Reads in SerializeInner's order and replaces every field of targetObj.
        /// </summary>
        public override void DeserializeInner(global::Tomahawk.Serialization.SerialBoost.IO.EndianBinaryReader reader, object targetObj) {
            global::MelmeVan.Logic.Map.MapElements.SoundME obj = (targetObj as global::MelmeVan.Logic.Map.MapElements.SoundME);
            obj.DefaultLocation.X = reader.ReadSingle();
            obj.DefaultLocation.Y = reader.ReadSingle();
            obj.DefaultLocation.Z = reader.ReadSingle();
            obj.DefaultScale.X = reader.ReadSingle();
            obj.DefaultScale.Y = reader.ReadSingle();
            obj.DefaultScale.Z = reader.ReadSingle();
            // The rotation is built in a local and assigned whole. If DefaultRotation is a
            // property, assigning X on it directly would change only a copy and would not compile.
            Microsoft.Xna.Framework.Quaternion defaultRotation = new Microsoft.Xna.Framework.Quaternion();
            defaultRotation.X = reader.ReadSingle();
            defaultRotation.Y = reader.ReadSingle();
            defaultRotation.Z = reader.ReadSingle();
            defaultRotation.W = reader.ReadSingle();
            obj.DefaultRotation = defaultRotation;
            // False sets Components to null. True creates a new list and reads the count, and the
            // countdown loop adds that many items; a count of 0 or less yields an empty list.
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
            // MapPosition is assembled in a local and assigned in one step, for the same reason as
            // the rotation.
            global::MelmeVan.Logic.Map.MapElement.PositionStruct MapPositionx = new global::MelmeVan.Logic.Map.MapElement.PositionStruct();
            MapPositionx.x = reader.ReadSingle();
            MapPositionx.y = reader.ReadSingle();
            obj.MapPosition = MapPositionx;
            obj.InitialWayPoint = reader.ReadString();
            obj.Active = reader.ReadBoolean();
            obj.ThreesholdDistance = reader.ReadSingle();
            obj.PlayTime = reader.ReadSingle();
            obj.IsLoop = reader.ReadBoolean();
            // Any stored integer becomes a SoundDefinition, whether or not the enum defines it.
            obj.SoundID = ((global::MelmeVan.Logic.Audio.SoundDefinition)(reader.ReadInt32()));
            obj.SoundVolume = reader.ReadSingle();
            obj.SoundLapse = reader.ReadSingle();
        }
    }
}
