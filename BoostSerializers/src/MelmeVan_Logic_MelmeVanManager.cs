/*
 * Stores a MelmeVanManager as a save-folder string followed by two booleans, music enabled and
 * splash enabled. SerializeInner writes them, and DeserializeInner reads them back in that order
 * into the instance CreateInstance provides.
 */
using Tomahawk.Serialization.SerialBoost;
using Tomahawk.Serialization.SerialBoost.Target;

using Tomahawk.Serialization.SerialBoost.IO;

using MelmeVan.Logic;

namespace BoostSerializers{
public class MelmeVan_Logic_MelmeVanManager : BoostSerializer
{
  
  public override string TypeName {
    get {
      return "MelmeVan.Logic.MelmeVanManager";
    }
  }
  
  public override string ShortTypeName {
    get {
      return "MelmeVanManager";
    }
  }
  
  public override object CreateInstance ()
  {
    return new MelmeVanManager ();
  }
  
  public override void Serialize (object obj2Serialize, EndianBinaryWriter writer)
  {
    SerializeInner (obj2Serialize, writer);
  } 
  
  public override void SerializeInner (object obj2Serialize, EndianBinaryWriter writer)
  {
    MelmeVanManager targetObj2Serialize = obj2Serialize as MelmeVanManager;
    
    
    // A null SAVEGAME_FOLDER is written as an empty string, so it reads back as "".
    writer.Write(targetObj2Serialize.SAVEGAME_FOLDER!=null?targetObj2Serialize.SAVEGAME_FOLDER:"");
    writer.Write(targetObj2Serialize.MusicEnabled);
    writer.Write(targetObj2Serialize.SplashEnabled);
  }
  
  public override void DeserializeInner(EndianBinaryReader reader, object targetObj)
  {
   MelmeVanManager targetObj2Serialize = targetObj as MelmeVanManager;
    
    
    // The string must be read before the two booleans, matching the write order.
    targetObj2Serialize.SAVEGAME_FOLDER = reader.ReadString();
    targetObj2Serialize.MusicEnabled = reader.ReadBoolean ();
    targetObj2Serialize.SplashEnabled = reader.ReadBoolean ();
  }
}
}
