/*
 * Writes and reads a MapElement's placement and map data in one fixed order: default location,
 * scale and rotation as raw components, the component list, then ID, layer, orientation, size, map
 * position, initial waypoint and active flag. Components are nested objects handled through the
 * base class's SerializeObjectField and DeserializeObjectField; everything else is written inline.
 * CreateInstance supplies the empty element that DeserializeInner fills field by field.
 */
using System;
using Tomahawk.Serialization.SerialBoost;
using Tomahawk.Serialization.SerialBoost.Target;

using Tomahawk.Serialization.SerialBoost.IO;

using Microsoft.Xna.Framework;
using MelmeVan.Logic.Map;

namespace BoostSerializers{
public class MelmeVan_Logic_Map_MapElement : BoostSerializer
{
  
  public override string TypeName {
    get {
      return "MelmeVan.Logic.Map.MapElement";
    }
  }
  
  public override string ShortTypeName {
    get {
      return "MapElement";
    }
  }
  
  public override object CreateInstance ()
  {
    return new MapElement ();
  }
  
  public override void Serialize (object obj2Serialize, EndianBinaryWriter writer)
  {
    SerializeInner (obj2Serialize, writer);
  } 
  
  public override void SerializeInner (object obj2Serialize, EndianBinaryWriter writer)
  {
    MapElement targetObj2Serialize = obj2Serialize as MapElement;
    
    
    // Location, scale and rotation are split into their members: three each for location and
    // scale, and four (X, Y, Z, W) for the quaternion. That gives ten values before the component
    // list.
    writer.Write(targetObj2Serialize.DefaultLocation.X);
    writer.Write(targetObj2Serialize.DefaultLocation.Y);
    writer.Write(targetObj2Serialize.DefaultLocation.Z);
    writer.Write(targetObj2Serialize.DefaultScale.X);
    writer.Write(targetObj2Serialize.DefaultScale.Y);
    writer.Write(targetObj2Serialize.DefaultScale.Z);
    writer.Write(targetObj2Serialize.DefaultRotation.X);
    writer.Write(targetObj2Serialize.DefaultRotation.Y);
    writer.Write(targetObj2Serialize.DefaultRotation.Z);
    writer.Write(targetObj2Serialize.DefaultRotation.W);
    // A null Components list writes only false; otherwise it writes true, the Int32 count and each
    // component.
    writer.Write (targetObj2Serialize.Components!=null);
    if (targetObj2Serialize.Components!=null) {
     
    writer.Write (targetObj2Serialize.Components.Count);
    foreach (Tomahawk.Runtime.Logic.XComponent item_Components in targetObj2Serialize.Components)
      base.SerializeObjectField<Tomahawk.Runtime.Logic.XComponent>(writer, item_Components);
    }     
    writer.Write(targetObj2Serialize.ID!=null?targetObj2Serialize.ID:"");
    // The layer enum is stored as its Int32 value and cast back to MapLayers on reading.
    writer.Write((int)targetObj2Serialize.Layer);
    writer.Write(targetObj2Serialize.MapOrientation);
    writer.Write(targetObj2Serialize.MapSize);
    // Only the x and y members of MapPosition are stored.
    writer.Write(targetObj2Serialize.MapPosition.x);
    writer.Write(targetObj2Serialize.MapPosition.y);
    writer.Write(targetObj2Serialize.InitialWayPoint!=null?targetObj2Serialize.InitialWayPoint:"");
    writer.Write(targetObj2Serialize.Active);
  }
  
   public override void DeserializeInner(EndianBinaryReader reader, object targetObj)
  {
   MapElement targetObj2Serialize = targetObj as MapElement;
    
    
    // Location and scale members are assigned in place on the target, while rotation and map
    // position are built in locals first.
    targetObj2Serialize.DefaultLocation.X = reader.ReadSingle();
    targetObj2Serialize.DefaultLocation.Y = reader.ReadSingle();
    targetObj2Serialize.DefaultLocation.Z = reader.ReadSingle();
    targetObj2Serialize.DefaultScale.X = reader.ReadSingle();
    targetObj2Serialize.DefaultScale.Y = reader.ReadSingle();
    targetObj2Serialize.DefaultScale.Z = reader.ReadSingle();
    
    // Building the quaternion in a local and assigning it whole works whether DefaultRotation is a
    // field or a property. A struct returned by a property is a copy, so its members cannot be set
    // through it.
    Microsoft.Xna.Framework.Quaternion FakeFilled_DefaultRotation = new Microsoft.Xna.Framework.Quaternion();
    FakeFilled_DefaultRotation.X = reader.ReadSingle();
    FakeFilled_DefaultRotation.Y = reader.ReadSingle();
    FakeFilled_DefaultRotation.Z = reader.ReadSingle();
    FakeFilled_DefaultRotation.W = reader.ReadSingle();
    targetObj2Serialize.DefaultRotation = FakeFilled_DefaultRotation;
    if (reader.ReadBoolean())
    {
    targetObj2Serialize.Components = new SerializableList<Tomahawk.Runtime.Logic.XComponent>();
    int count_Components = reader.ReadInt32();
    while (count_Components-->0)
    {
      Tomahawk.Runtime.Logic.XComponent child_Components = base.DeserializeObjectField<Tomahawk.Runtime.Logic.XComponent>(reader);
      targetObj2Serialize.Components.Add(child_Components);
    }
    }
    else
    {
    targetObj2Serialize.Components = null;
    }
    targetObj2Serialize.ID = reader.ReadString();
    targetObj2Serialize.Layer = (MelmeVan.Logic.Map.MapElement.MapLayers)reader.ReadInt32();
    targetObj2Serialize.MapOrientation = reader.ReadSingle();
    targetObj2Serialize.MapSize = reader.ReadSingle();
    
    // MapPosition is filled the same way from two values and assigned as one value.
    MelmeVan.Logic.Map.MapElement.PositionStruct FakeFilled_MapPosition = new MelmeVan.Logic.Map.MapElement.PositionStruct();
    FakeFilled_MapPosition.x = reader.ReadSingle();
    FakeFilled_MapPosition.y = reader.ReadSingle();
    targetObj2Serialize.MapPosition = FakeFilled_MapPosition;
    targetObj2Serialize.InitialWayPoint = reader.ReadString();
    targetObj2Serialize.Active = reader.ReadBoolean();
  }
}
}
