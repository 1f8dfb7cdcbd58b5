/*
 * Stores a MapCameraManager as only its StickCurveAsset string. SerializeInner writes it,
 * CreateInstance makes the empty manager, and DeserializeInner reads the string back into it.
 */
using Tomahawk.Serialization.SerialBoost;
using Tomahawk.Serialization.SerialBoost.Target;

using Tomahawk.Serialization.SerialBoost.IO;

using MelmeVan.Logic.Map;

namespace BoostSerializers{
public class MelmeVan_Logic_Map_MapCameraManager : BoostSerializer
{
  
  public override string TypeName {
    get {
      return "MelmeVan.Logic.Map.MapCameraManager";
    }
  }
  
  public override string ShortTypeName {
    get {
      return "MapCameraManager";
    }
  }
  
  public override object CreateInstance ()
  {
    return new MapCameraManager ();
  }
  
  public override void Serialize (object obj2Serialize, EndianBinaryWriter writer)
  {
    SerializeInner (obj2Serialize, writer);
  } 
  
  public override void SerializeInner (object obj2Serialize, EndianBinaryWriter writer)
  {
    MapCameraManager targetObj2Serialize = obj2Serialize as MapCameraManager;
    
    
    // A null asset name is written as an empty string, so it returns as "" after reading.
    writer.Write(targetObj2Serialize.StickCurveAsset!=null?targetObj2Serialize.StickCurveAsset:"");
  }
  
  public override void DeserializeInner(EndianBinaryReader reader, object targetObj)
  {
   MapCameraManager targetObj2Serialize = targetObj as MapCameraManager;
    
    
    // Any target that is not a MapCameraManager makes the as-cast yield null and this assignment
    // throw.
    targetObj2Serialize.StickCurveAsset = reader.ReadString();
  }
}
}
