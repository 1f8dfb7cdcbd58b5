/*
 * Writes and reads a Map in this order: its map elements, its sprite catalog names, the initial
 * camera settings and its script sequences. Elements and scripts are nested objects passed to the
 * base class's SerializeObjectField and DeserializeObjectField, while catalog names are plain
 * strings. CreateInstance gives the empty Map that DeserializeInner fills. Each list is preceded
 * by a presence flag, so a null list survives the round trip as null.
 */
using System;
using Tomahawk.Serialization.SerialBoost;
using Tomahawk.Serialization.SerialBoost.Target;

using Tomahawk.Serialization.SerialBoost.IO;

using MelmeVan.Logic.Map;

namespace BoostSerializers{
public class MelmeVan_Logic_Map_Map : BoostSerializer
{
  
  public override string TypeName {
    get {
      return "MelmeVan.Logic.Map.Map";
    }
  }
  
  public override string ShortTypeName {
    get {
      return "Map";
    }
  }
  
  public override object CreateInstance ()
  {
    return new Map ();
  }
  
  public override void Serialize (object obj2Serialize, EndianBinaryWriter writer)
  {
    SerializeInner (obj2Serialize, writer);
  } 
  
  public override void SerializeInner (object obj2Serialize, EndianBinaryWriter writer)
  {
    Map targetObj2Serialize = obj2Serialize as Map;
    
    
    // A null MapElements writes only false; otherwise it writes true, the Int32 count, then each
    // element.
    writer.Write (targetObj2Serialize.MapElements!=null);
    if (targetObj2Serialize.MapElements!=null) {
     
    writer.Write (targetObj2Serialize.MapElements.Count);
    foreach (MapElement item_MapElements in targetObj2Serialize.MapElements)
      base.SerializeObjectField<MapElement>(writer, item_MapElements);
    }
    // Catalog names are written inline, with a null entry stored as an empty string, so that entry
    // reads back as "".
    writer.Write (targetObj2Serialize.SpriteCatalogs!=null);
    if (targetObj2Serialize.SpriteCatalogs!=null) {
     
    writer.Write (targetObj2Serialize.SpriteCatalogs.Count);
    foreach (string item_SpriteCatalogs in targetObj2Serialize.SpriteCatalogs)
      writer.Write(item_SpriteCatalogs!=null?item_SpriteCatalogs:"");
    }
    // Two camera coordinates, then two booleans, are written every time, whether or not
    // UseInitialCameraPosition is set.
    writer.Write(targetObj2Serialize.InitialCameraXPosition);
    writer.Write(targetObj2Serialize.InitialCameraYPosition);
    writer.Write(targetObj2Serialize.UseInitialCameraPosition);
    writer.Write(targetObj2Serialize.AutomatedAdjustToPlayer);
    // This uses the same flag, count and items layout as MapElements; a list of three scripts
    // writes true, 3 and three nested objects.
    writer.Write (targetObj2Serialize.ScriptSequences!=null);
    if (targetObj2Serialize.ScriptSequences!=null) {
     
    writer.Write (targetObj2Serialize.ScriptSequences.Count);
    foreach (MelmeVan.Logic.Scripts.Script item_ScriptSequences in targetObj2Serialize.ScriptSequences)
      base.SerializeObjectField<MelmeVan.Logic.Scripts.Script>(writer, item_ScriptSequences);
    }     
  }
  
   public override void DeserializeInner(EndianBinaryReader reader, object targetObj)
  {
   Map targetObj2Serialize = targetObj as Map;
    
    
    // The reads mirror the write order exactly: each list flag chooses between a new
    // SerializableList filled with count items and null.
    if (reader.ReadBoolean())
    {
    targetObj2Serialize.MapElements = new SerializableList<MapElement>();
    int count_MapElements = reader.ReadInt32();
    while (count_MapElements-->0)
    {
      MapElement child_MapElements = base.DeserializeObjectField<MapElement>(reader);
      targetObj2Serialize.MapElements.Add(child_MapElements);
    }
    }
    else
    {
    targetObj2Serialize.MapElements = null;
    }
    if (reader.ReadBoolean())
    {
    targetObj2Serialize.SpriteCatalogs = new SerializableList<string>();
    int count_SpriteCatalogs = reader.ReadInt32();
    while (count_SpriteCatalogs-->0)
    {
      string child_SpriteCatalogs = reader.ReadString();
      targetObj2Serialize.SpriteCatalogs.Add(child_SpriteCatalogs);
    }
    }
    else
    {
    targetObj2Serialize.SpriteCatalogs = null;
    }
    // The camera values sit between the sprite catalogs and the scripts, so they must be read here
    // and not earlier or later.
    targetObj2Serialize.InitialCameraXPosition = reader.ReadSingle();
    targetObj2Serialize.InitialCameraYPosition = reader.ReadSingle();
    targetObj2Serialize.UseInitialCameraPosition = reader.ReadBoolean();
    targetObj2Serialize.AutomatedAdjustToPlayer = reader.ReadBoolean();
    if (reader.ReadBoolean())
    {
    targetObj2Serialize.ScriptSequences = new SerializableList<MelmeVan.Logic.Scripts.Script>();
    int count_ScriptSequences = reader.ReadInt32();
    while (count_ScriptSequences-->0)
    {
      MelmeVan.Logic.Scripts.Script child_ScriptSequences = base.DeserializeObjectField<MelmeVan.Logic.Scripts.Script>(reader);
      targetObj2Serialize.ScriptSequences.Add(child_ScriptSequences);
    }
    }
    else
    {
    targetObj2Serialize.ScriptSequences = null;
    }
  }
}
}
