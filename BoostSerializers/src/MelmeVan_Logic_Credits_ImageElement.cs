/*
 * Stores an ImageElement as nothing but its Value string. CreateInstance gives the empty element
 * that DeserializeInner fills, and Serialize passes straight to SerializeInner.
 */
using Tomahawk.Serialization.SerialBoost;
using Tomahawk.Serialization.SerialBoost.Target;

using Tomahawk.Serialization.SerialBoost.IO;

using MelmeVan.Logic.Credits;

namespace BoostSerializers{
public class MelmeVan_Logic_Credits_ImageElement : BoostSerializer
{
  
  public override string TypeName {
    get {
      return "MelmeVan.Logic.Credits.ImageElement";
    }
  }
  
  public override string ShortTypeName {
    get {
      return "ImageElement";
    }
  }
  
  public override object CreateInstance ()
  {
    return new ImageElement ();
  }
  
  public override void Serialize (object obj2Serialize, EndianBinaryWriter writer)
  {
    SerializeInner (obj2Serialize, writer);
  } 
  
  public override void SerializeInner (object obj2Serialize, EndianBinaryWriter writer)
  {
    ImageElement targetObj2Serialize = obj2Serialize as ImageElement;
    
    
    // Null becomes an empty string on write, so a null Value reads back as "" and never as null.
    writer.Write(targetObj2Serialize.Value!=null?targetObj2Serialize.Value:"");
  }
  
  public override void DeserializeInner(EndianBinaryReader reader, object targetObj)
  {
   ImageElement targetObj2Serialize = targetObj as ImageElement;
    
    
    // Reads exactly the one string written above; nothing else is stored for this type.
    targetObj2Serialize.Value = reader.ReadString();
  }
}
}
