/*
 * Converts four map element types to and from a flat binary stream, with one serializer class per
 * type, each plugged into the BoostSerializer base through the same overrides. Each class writes a
 * shared prefix first: default location, scale and rotation as raw floats, a presence flag and
 * count for the component list, then ID, layer, map orientation, size, position, initial waypoint
 * and the active flag. The values specific to the type follow that prefix. SerializeInner and
 * DeserializeInner of one class must visit the same members in the same order with the same types,
 * because these methods write no field names or lengths. A change to the shared prefix therefore
 * has to be repeated in all four classes.
 */
namespace BoostSerializers {
    using System;


    /// <summary>
    /// Serializer for AnimalME. After the 19-value shared prefix it appends three strings (sprite
    /// id, animation and effect) and two floats (walking and running speed). That makes 24 values
    /// when Components is null, plus a count and the element data otherwise.
    /// </summary>
    public class MelmeVan_Logic_Map_MapElements_AnimalME : Tomahawk.Serialization.SerialBoost.BoostSerializer {
        
        /// <summary>
        /// Gives the full namespace-qualified name of the handled type, which is the same type
        /// CreateInstance constructs. ShortTypeName below returns only the last segment of that
        /// name.
        /// </summary>
        public override string TypeName {
            get {
                return "MelmeVan.Logic.Map.MapElements.AnimalME";
            }
        }
        
        public override string ShortTypeName {
            get {
                return "AnimalME";
            }
        }
        
        /// <summary>
        /// Builds a fresh AnimalME with its parameterless constructor. DeserializeInner fills an
        /// existing instance rather than creating one, so the target it receives has to come from a
        /// call like this.
        /// </summary>
        public override object CreateInstance() {
            return new global::MelmeVan.Logic.Map.MapElements.AnimalME();
        }
        
        /// <summary>
        /// Adds no header or trailer of its own, so the output is exactly what SerializeInner
        /// writes.
        /// </summary>
        public override void Serialize(object obj2Serialize, Tomahawk.Serialization.SerialBoost.IO.EndianBinaryWriter writer) {
            SerializeInner(obj2Serialize, writer);
        }
        
        public override void SerializeInner(object obj2Serialize, Tomahawk.Serialization.SerialBoost.IO.EndianBinaryWriter writer) {
            // Precondition: obj2Serialize must be an AnimalME. With any other type the as cast
            // yields null, and the first member access then throws NullReferenceException.
            global::MelmeVan.Logic.Map.MapElements.AnimalME castObj = obj2Serialize as global::MelmeVan.Logic.Map.MapElements.AnimalME;
            // The transform goes first: three floats for location, three for scale, then the
            // rotation in X, Y, Z, W order. DeserializeInner reads these ten floats back in the
            // same sequence.
            writer.Write(castObj.DefaultLocation.X);
            writer.Write(castObj.DefaultLocation.Y);
            writer.Write(castObj.DefaultLocation.Z);
            writer.Write(castObj.DefaultScale.X);
            writer.Write(castObj.DefaultScale.Y);
            writer.Write(castObj.DefaultScale.Z);
            writer.Write(castObj.DefaultRotation.X);
            writer.Write(castObj.DefaultRotation.Y);
            writer.Write(castObj.DefaultRotation.Z);
            writer.Write(castObj.DefaultRotation.W);
            // The flag keeps a null list apart from an empty one. A null list writes only false.
            // An empty list writes true followed by a count of 0.
            writer.Write((castObj.Components != null));
            if ((castObj.Components != null)) {
                writer.Write(castObj.Components.Count);
                global::Tomahawk.Runtime.Logic.XComponent temp;
                // Elements are written in list order, each through the base class helper, so the
                // reader rebuilds them in the same order. The List enumerator throws
                // InvalidOperationException if Components is changed while this loop runs.
                for (global::System.Collections.Generic.List<Tomahawk.Runtime.Logic.XComponent>.Enumerator enumerator = castObj.Components.GetEnumerator(); enumerator.MoveNext(); ) {
                    temp = enumerator.Current;
                    base.SerializeObjectField<Tomahawk.Runtime.Logic.XComponent>(writer, temp);
                }
            }
            // A null string is written as an empty string. After a round trip, ID therefore reads
            // back as "" rather than null. The same holds for InitialWayPoint and the three
            // strings further down.
            writer.Write((castObj.ID != null) ? castObj.ID : "");
            // The layer enum is written as its underlying int value.
            writer.Write(((int)(castObj.Layer)));
            writer.Write(castObj.MapOrientation);
            writer.Write(castObj.MapSize);
            // MapPosition is stored as its two floats, x first, then y.
            writer.Write(castObj.MapPosition.x);
            writer.Write(castObj.MapPosition.y);
            writer.Write((castObj.InitialWayPoint != null) ? castObj.InitialWayPoint : "");
            writer.Write(castObj.Active);
            // The part specific to AnimalME starts here. DeserializeInner reads these five values
            // right after Active, in the same order.
            writer.Write(((castObj).SpriteId != null) ? (castObj).SpriteId : "");
            writer.Write(((castObj).Animation != null) ? (castObj).Animation : "");
            writer.Write(((castObj).Effect != null) ? (castObj).Effect : "");
            writer.Write((castObj).WalkingSpeed);
            writer.Write((castObj).RunningSpeed);
        }
        
        /// <summary>
        /// Reads values in exactly the order SerializeInner writes them. Nothing here checks field
        /// boundaries, so a single mismatch shifts every later value. targetObj must already be an
        /// AnimalME, for the same reason as in SerializeInner.
        /// </summary>
        public override void DeserializeInner(Tomahawk.Serialization.SerialBoost.IO.EndianBinaryReader reader, object targetObj) {
            global::MelmeVan.Logic.Map.MapElements.AnimalME castObj = targetObj as global::MelmeVan.Logic.Map.MapElements.AnimalME;
            castObj.DefaultLocation.X = reader.ReadSingle();
            castObj.DefaultLocation.Y = reader.ReadSingle();
            castObj.DefaultLocation.Z = reader.ReadSingle();
            castObj.DefaultScale.X = reader.ReadSingle();
            castObj.DefaultScale.Y = reader.ReadSingle();
            castObj.DefaultScale.Z = reader.ReadSingle();
            // The rotation is filled in a local and then assigned as a whole. Setting X through W
            // directly on a struct returned by a property would not compile, while DefaultLocation
            // and DefaultScale are set one member at a time.
            Microsoft.Xna.Framework.Quaternion tempDefaultRotation = new Microsoft.Xna.Framework.Quaternion();
            tempDefaultRotation.X = reader.ReadSingle();
            tempDefaultRotation.Y = reader.ReadSingle();
            tempDefaultRotation.Z = reader.ReadSingle();
            tempDefaultRotation.W = reader.ReadSingle();
            castObj.DefaultRotation = tempDefaultRotation;
            // False means the writer saw a null list, so Components is set to null instead of an
            // empty list.
            if (reader.ReadBoolean()) {
                // A new list replaces whatever Components held before, so any components already
                // on the target are dropped.
                castObj.Components = new Tomahawk.Serialization.SerialBoost.SerializableList<Tomahawk.Runtime.Logic.XComponent>();
                int tempComponents_Count = reader.ReadInt32();
                Tomahawk.Runtime.Logic.XComponent tempComponentsvar;
                // The count is used up one element per pass. A count of 3 runs the body three
                // times (3, 2, 1) and stops at 0. A count of 0, or a negative count, leaves the
                // list empty.
                while ((tempComponents_Count > 0)) {
                    tempComponentsvar = base.DeserializeObjectField<Tomahawk.Runtime.Logic.XComponent>(reader);
                    castObj.Components.Add(tempComponentsvar);
                    tempComponents_Count = (tempComponents_Count - 1);
                }
            }
            else {
                castObj.Components = null;
            }
            castObj.ID = reader.ReadString();
            // The int is cast back to MapLayers without a range check, so a number that matches no
            // named member still ends up in Layer.
            castObj.Layer = ((global::MelmeVan.Logic.Map.MapElement.MapLayers)(reader.ReadInt32()));
            castObj.MapOrientation = reader.ReadSingle();
            castObj.MapSize = reader.ReadSingle();
            // Like the rotation, MapPosition is built in a local and assigned in a single step.
            global::MelmeVan.Logic.Map.MapElement.PositionStruct tempMapPosition = new global::MelmeVan.Logic.Map.MapElement.PositionStruct();
            tempMapPosition.x = reader.ReadSingle();
            tempMapPosition.y = reader.ReadSingle();
            castObj.MapPosition = tempMapPosition;
            castObj.InitialWayPoint = reader.ReadString();
            castObj.Active = reader.ReadBoolean();
            castObj.SpriteId = reader.ReadString();
            castObj.Animation = reader.ReadString();
            castObj.Effect = reader.ReadString();
            // These last two floats pair with WalkingSpeed and RunningSpeed at the end of
            // SerializeInner and must keep that order.
            castObj.WalkingSpeed = reader.ReadSingle();
            castObj.RunningSpeed = reader.ReadSingle();
        }
    }
    
    /// <summary>
    /// Serializer for AudioBoxME. It uses the same shared prefix and the same three strings as
    /// AnimalME, then ends with one float, ThreesholdDistance, for 23 values when Components is
    /// null.
    /// </summary>
    public class MelmeVan_Logic_Map_MapElements_AudioBoxME : Tomahawk.Serialization.SerialBoost.BoostSerializer {
        
        public override string TypeName {
            get {
                return "MelmeVan.Logic.Map.MapElements.AudioBoxME";
            }
        }
        
        public override string ShortTypeName {
            get {
                return "AudioBoxME";
            }
        }
        
        public override object CreateInstance() {
            return new global::MelmeVan.Logic.Map.MapElements.AudioBoxME();
        }
        
        public override void Serialize(object obj2Serialize, Tomahawk.Serialization.SerialBoost.IO.EndianBinaryWriter writer) {
            SerializeInner(obj2Serialize, writer);
        }
        
        public override void SerializeInner(object obj2Serialize, Tomahawk.Serialization.SerialBoost.IO.EndianBinaryWriter writer) {
            // The same precondition applies as in the other classes: a non-AudioBoxME argument
            // gives null here, and the next line throws.
            global::MelmeVan.Logic.Map.MapElements.AudioBoxME castObj = obj2Serialize as global::MelmeVan.Logic.Map.MapElements.AudioBoxME;
            writer.Write(castObj.DefaultLocation.X);
            writer.Write(castObj.DefaultLocation.Y);
            writer.Write(castObj.DefaultLocation.Z);
            writer.Write(castObj.DefaultScale.X);
            writer.Write(castObj.DefaultScale.Y);
            writer.Write(castObj.DefaultScale.Z);
            writer.Write(castObj.DefaultRotation.X);
            writer.Write(castObj.DefaultRotation.Y);
            writer.Write(castObj.DefaultRotation.Z);
            writer.Write(castObj.DefaultRotation.W);
            writer.Write((castObj.Components != null));
            if ((castObj.Components != null)) {
                writer.Write(castObj.Components.Count);
                global::Tomahawk.Runtime.Logic.XComponent temp;
                for (global::System.Collections.Generic.List<Tomahawk.Runtime.Logic.XComponent>.Enumerator enumerator = castObj.Components.GetEnumerator(); enumerator.MoveNext(); ) {
                    temp = enumerator.Current;
                    base.SerializeObjectField<Tomahawk.Runtime.Logic.XComponent>(writer, temp);
                }
            }
            // As with the other strings, null is written as "" and comes back as "".
            writer.Write((castObj.ID != null) ? castObj.ID : "");
            writer.Write(((int)(castObj.Layer)));
            writer.Write(castObj.MapOrientation);
            writer.Write(castObj.MapSize);
            writer.Write(castObj.MapPosition.x);
            writer.Write(castObj.MapPosition.y);
            writer.Write((castObj.InitialWayPoint != null) ? castObj.InitialWayPoint : "");
            writer.Write(castObj.Active);
            writer.Write(((castObj).SpriteId != null) ? (castObj).SpriteId : "");
            writer.Write(((castObj).Animation != null) ? (castObj).Animation : "");
            writer.Write(((castObj).Effect != null) ? (castObj).Effect : "");
            // This is the only value specific to AudioBoxME besides the three strings, and it is
            // the last value written.
            writer.Write((castObj).ThreesholdDistance);
        }
        
        public override void DeserializeInner(Tomahawk.Serialization.SerialBoost.IO.EndianBinaryReader reader, object targetObj) {
            global::MelmeVan.Logic.Map.MapElements.AudioBoxME castObj = targetObj as global::MelmeVan.Logic.Map.MapElements.AudioBoxME;
            castObj.DefaultLocation.X = reader.ReadSingle();
            castObj.DefaultLocation.Y = reader.ReadSingle();
            castObj.DefaultLocation.Z = reader.ReadSingle();
            castObj.DefaultScale.X = reader.ReadSingle();
            castObj.DefaultScale.Y = reader.ReadSingle();
            castObj.DefaultScale.Z = reader.ReadSingle();
            // The rotation is assembled in a local and assigned whole, for the same reason as in
            // the AnimalME serializer.
            Microsoft.Xna.Framework.Quaternion tempDefaultRotation = new Microsoft.Xna.Framework.Quaternion();
            tempDefaultRotation.X = reader.ReadSingle();
            tempDefaultRotation.Y = reader.ReadSingle();
            tempDefaultRotation.Z = reader.ReadSingle();
            tempDefaultRotation.W = reader.ReadSingle();
            castObj.DefaultRotation = tempDefaultRotation;
            if (reader.ReadBoolean()) {
                castObj.Components = new Tomahawk.Serialization.SerialBoost.SerializableList<Tomahawk.Runtime.Logic.XComponent>();
                // Each pass reads one component through the base helper and lowers the count. Zero
                // or a negative count yields an empty, non-null list.
                int tempComponents_Count = reader.ReadInt32();
                Tomahawk.Runtime.Logic.XComponent tempComponentsvar;
                while ((tempComponents_Count > 0)) {
                    tempComponentsvar = base.DeserializeObjectField<Tomahawk.Runtime.Logic.XComponent>(reader);
                    castObj.Components.Add(tempComponentsvar);
                    tempComponents_Count = (tempComponents_Count - 1);
                }
            }
            else {
                castObj.Components = null;
            }
            castObj.ID = reader.ReadString();
            castObj.Layer = ((global::MelmeVan.Logic.Map.MapElement.MapLayers)(reader.ReadInt32()));
            castObj.MapOrientation = reader.ReadSingle();
            castObj.MapSize = reader.ReadSingle();
            global::MelmeVan.Logic.Map.MapElement.PositionStruct tempMapPosition = new global::MelmeVan.Logic.Map.MapElement.PositionStruct();
            tempMapPosition.x = reader.ReadSingle();
            tempMapPosition.y = reader.ReadSingle();
            castObj.MapPosition = tempMapPosition;
            castObj.InitialWayPoint = reader.ReadString();
            castObj.Active = reader.ReadBoolean();
            castObj.SpriteId = reader.ReadString();
            castObj.Animation = reader.ReadString();
            castObj.Effect = reader.ReadString();
            // Must remain the final read, matching the final write of ThreesholdDistance.
            castObj.ThreesholdDistance = reader.ReadSingle();
        }
    }
    
    /// <summary>
    /// Serializer for CollisionME. It writes no sprite, animation or effect strings. After Active
    /// it appends CollisionWidth, CollisionHeight and IsWalkable, for 22 values when Components is
    /// null.
    /// </summary>
    public class MelmeVan_Logic_Map_MapElements_CollisionME : Tomahawk.Serialization.SerialBoost.BoostSerializer {
        
        public override string TypeName {
            get {
                return "MelmeVan.Logic.Map.MapElements.CollisionME";
            }
        }
        
        public override string ShortTypeName {
            get {
                return "CollisionME";
            }
        }
        
        public override object CreateInstance() {
            return new global::MelmeVan.Logic.Map.MapElements.CollisionME();
        }
        
        public override void Serialize(object obj2Serialize, Tomahawk.Serialization.SerialBoost.IO.EndianBinaryWriter writer) {
            SerializeInner(obj2Serialize, writer);
        }
        
        public override void SerializeInner(object obj2Serialize, Tomahawk.Serialization.SerialBoost.IO.EndianBinaryWriter writer) {
            global::MelmeVan.Logic.Map.MapElements.CollisionME castObj = obj2Serialize as global::MelmeVan.Logic.Map.MapElements.CollisionME;
            writer.Write(castObj.DefaultLocation.X);
            writer.Write(castObj.DefaultLocation.Y);
            writer.Write(castObj.DefaultLocation.Z);
            writer.Write(castObj.DefaultScale.X);
            writer.Write(castObj.DefaultScale.Y);
            writer.Write(castObj.DefaultScale.Z);
            writer.Write(castObj.DefaultRotation.X);
            writer.Write(castObj.DefaultRotation.Y);
            writer.Write(castObj.DefaultRotation.Z);
            writer.Write(castObj.DefaultRotation.W);
            // The same null-versus-empty encoding as above: the flag is always written, and the
            // count only when the list exists.
            writer.Write((castObj.Components != null));
            if ((castObj.Components != null)) {
                writer.Write(castObj.Components.Count);
                global::Tomahawk.Runtime.Logic.XComponent temp;
                for (global::System.Collections.Generic.List<Tomahawk.Runtime.Logic.XComponent>.Enumerator enumerator = castObj.Components.GetEnumerator(); enumerator.MoveNext(); ) {
                    temp = enumerator.Current;
                    base.SerializeObjectField<Tomahawk.Runtime.Logic.XComponent>(writer, temp);
                }
            }
            writer.Write((castObj.ID != null) ? castObj.ID : "");
            writer.Write(((int)(castObj.Layer)));
            writer.Write(castObj.MapOrientation);
            writer.Write(castObj.MapSize);
            writer.Write(castObj.MapPosition.x);
            writer.Write(castObj.MapPosition.y);
            writer.Write((castObj.InitialWayPoint != null) ? castObj.InitialWayPoint : "");
            writer.Write(castObj.Active);
            // The tail specific to CollisionME is two floats and a bool, written directly after
            // Active.
            writer.Write((castObj).CollisionWidth);
            writer.Write((castObj).CollisionHeight);
            writer.Write((castObj).IsWalkable);
        }
        
        public override void DeserializeInner(Tomahawk.Serialization.SerialBoost.IO.EndianBinaryReader reader, object targetObj) {
            global::MelmeVan.Logic.Map.MapElements.CollisionME castObj = targetObj as global::MelmeVan.Logic.Map.MapElements.CollisionME;
            castObj.DefaultLocation.X = reader.ReadSingle();
            castObj.DefaultLocation.Y = reader.ReadSingle();
            castObj.DefaultLocation.Z = reader.ReadSingle();
            castObj.DefaultScale.X = reader.ReadSingle();
            castObj.DefaultScale.Y = reader.ReadSingle();
            castObj.DefaultScale.Z = reader.ReadSingle();
            Microsoft.Xna.Framework.Quaternion tempDefaultRotation = new Microsoft.Xna.Framework.Quaternion();
            tempDefaultRotation.X = reader.ReadSingle();
            tempDefaultRotation.Y = reader.ReadSingle();
            tempDefaultRotation.Z = reader.ReadSingle();
            tempDefaultRotation.W = reader.ReadSingle();
            castObj.DefaultRotation = tempDefaultRotation;
            // False restores a null Components list, mirroring the flag the writer emitted.
            if (reader.ReadBoolean()) {
                castObj.Components = new Tomahawk.Serialization.SerialBoost.SerializableList<Tomahawk.Runtime.Logic.XComponent>();
                int tempComponents_Count = reader.ReadInt32();
                Tomahawk.Runtime.Logic.XComponent tempComponentsvar;
                while ((tempComponents_Count > 0)) {
                    tempComponentsvar = base.DeserializeObjectField<Tomahawk.Runtime.Logic.XComponent>(reader);
                    castObj.Components.Add(tempComponentsvar);
                    tempComponents_Count = (tempComponents_Count - 1);
                }
            }
            else {
                castObj.Components = null;
            }
            castObj.ID = reader.ReadString();
            // As in the other classes, the layer comes back through an unchecked int-to-enum cast.
            castObj.Layer = ((global::MelmeVan.Logic.Map.MapElement.MapLayers)(reader.ReadInt32()));
            castObj.MapOrientation = reader.ReadSingle();
            castObj.MapSize = reader.ReadSingle();
            global::MelmeVan.Logic.Map.MapElement.PositionStruct tempMapPosition = new global::MelmeVan.Logic.Map.MapElement.PositionStruct();
            tempMapPosition.x = reader.ReadSingle();
            tempMapPosition.y = reader.ReadSingle();
            castObj.MapPosition = tempMapPosition;
            castObj.InitialWayPoint = reader.ReadString();
            castObj.Active = reader.ReadBoolean();
            // These reads line up with the three values written after Active in SerializeInner:
            // width, height, then the walkable flag.
            castObj.CollisionWidth = reader.ReadSingle();
            castObj.CollisionHeight = reader.ReadSingle();
            castObj.IsWalkable = reader.ReadBoolean();
        }
    }
    
    /// <summary>
    /// Serializer for DialogPanelME. It writes only the shared prefix, ending at Active, which
    /// makes 19 values when Components is null. This makes it the plainest layout of the four.
    /// </summary>
    public class MelmeVan_Logic_Map_MapElements_DialogPanelME : Tomahawk.Serialization.SerialBoost.BoostSerializer {
        
        public override string TypeName {
            get {
                return "MelmeVan.Logic.Map.MapElements.DialogPanelME";
            }
        }
        
        public override string ShortTypeName {
            get {
                return "DialogPanelME";
            }
        }
        
        public override object CreateInstance() {
            return new global::MelmeVan.Logic.Map.MapElements.DialogPanelME();
        }
        
        public override void Serialize(object obj2Serialize, Tomahawk.Serialization.SerialBoost.IO.EndianBinaryWriter writer) {
            SerializeInner(obj2Serialize, writer);
        }
        
        public override void SerializeInner(object obj2Serialize, Tomahawk.Serialization.SerialBoost.IO.EndianBinaryWriter writer) {
            // The same precondition applies: only a DialogPanelME argument avoids a null cast
            // result.
            global::MelmeVan.Logic.Map.MapElements.DialogPanelME castObj = obj2Serialize as global::MelmeVan.Logic.Map.MapElements.DialogPanelME;
            writer.Write(castObj.DefaultLocation.X);
            writer.Write(castObj.DefaultLocation.Y);
            writer.Write(castObj.DefaultLocation.Z);
            writer.Write(castObj.DefaultScale.X);
            writer.Write(castObj.DefaultScale.Y);
            writer.Write(castObj.DefaultScale.Z);
            writer.Write(castObj.DefaultRotation.X);
            writer.Write(castObj.DefaultRotation.Y);
            writer.Write(castObj.DefaultRotation.Z);
            writer.Write(castObj.DefaultRotation.W);
            writer.Write((castObj.Components != null));
            if ((castObj.Components != null)) {
                writer.Write(castObj.Components.Count);
                global::Tomahawk.Runtime.Logic.XComponent temp;
                for (global::System.Collections.Generic.List<Tomahawk.Runtime.Logic.XComponent>.Enumerator enumerator = castObj.Components.GetEnumerator(); enumerator.MoveNext(); ) {
                    temp = enumerator.Current;
                    base.SerializeObjectField<Tomahawk.Runtime.Logic.XComponent>(writer, temp);
                }
            }
            writer.Write((castObj.ID != null) ? castObj.ID : "");
            writer.Write(((int)(castObj.Layer)));
            writer.Write(castObj.MapOrientation);
            writer.Write(castObj.MapSize);
            writer.Write(castObj.MapPosition.x);
            writer.Write(castObj.MapPosition.y);
            writer.Write((castObj.InitialWayPoint != null) ? castObj.InitialWayPoint : "");
            // Active is the last value written for this type, with no extra members after it.
            writer.Write(castObj.Active);
        }
        
        public override void DeserializeInner(Tomahawk.Serialization.SerialBoost.IO.EndianBinaryReader reader, object targetObj) {
            global::MelmeVan.Logic.Map.MapElements.DialogPanelME castObj = targetObj as global::MelmeVan.Logic.Map.MapElements.DialogPanelME;
            castObj.DefaultLocation.X = reader.ReadSingle();
            castObj.DefaultLocation.Y = reader.ReadSingle();
            castObj.DefaultLocation.Z = reader.ReadSingle();
            castObj.DefaultScale.X = reader.ReadSingle();
            castObj.DefaultScale.Y = reader.ReadSingle();
            castObj.DefaultScale.Z = reader.ReadSingle();
            Microsoft.Xna.Framework.Quaternion tempDefaultRotation = new Microsoft.Xna.Framework.Quaternion();
            tempDefaultRotation.X = reader.ReadSingle();
            tempDefaultRotation.Y = reader.ReadSingle();
            tempDefaultRotation.Z = reader.ReadSingle();
            tempDefaultRotation.W = reader.ReadSingle();
            castObj.DefaultRotation = tempDefaultRotation;
            // As in every class here, Components is rebuilt as a new SerializableList only when
            // the flag is true, and is set to null otherwise.
            if (reader.ReadBoolean()) {
                castObj.Components = new Tomahawk.Serialization.SerialBoost.SerializableList<Tomahawk.Runtime.Logic.XComponent>();
                int tempComponents_Count = reader.ReadInt32();
                Tomahawk.Runtime.Logic.XComponent tempComponentsvar;
                while ((tempComponents_Count > 0)) {
                    tempComponentsvar = base.DeserializeObjectField<Tomahawk.Runtime.Logic.XComponent>(reader);
                    castObj.Components.Add(tempComponentsvar);
                    tempComponents_Count = (tempComponents_Count - 1);
                }
            }
            else {
                castObj.Components = null;
            }
            // A string written as "" in place of a null comes back as "", not null.
            castObj.ID = reader.ReadString();
            castObj.Layer = ((global::MelmeVan.Logic.Map.MapElement.MapLayers)(reader.ReadInt32()));
            castObj.MapOrientation = reader.ReadSingle();
            castObj.MapSize = reader.ReadSingle();
            global::MelmeVan.Logic.Map.MapElement.PositionStruct tempMapPosition = new global::MelmeVan.Logic.Map.MapElement.PositionStruct();
            tempMapPosition.x = reader.ReadSingle();
            tempMapPosition.y = reader.ReadSingle();
            castObj.MapPosition = tempMapPosition;
            castObj.InitialWayPoint = reader.ReadString();
            // Reading stops at Active, matching the end of SerializeInner for this type.
            castObj.Active = reader.ReadBoolean();
        }
    }
}
