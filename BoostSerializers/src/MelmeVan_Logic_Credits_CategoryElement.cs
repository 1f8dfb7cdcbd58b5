/*
 * Writes and reads a CategoryElement as its single Value string. TypeName and ShortTypeName
 * identify the type, and CreateInstance supplies the empty object that DeserializeInner then
 * fills. Serialize adds nothing and passes straight to SerializeInner.
 */
using Tomahawk.Serialization.SerialBoost;
using Tomahawk.Serialization.SerialBoost.Target;

using Tomahawk.Serialization.SerialBoost.IO;

using MelmeVan.Logic.Credits;

namespace BoostSerializers{
public class MelmeVan_Logic_Credits_CategoryElement : BoostSerializer
{
  
  public override string TypeName {
    get {
      return "MelmeVan.Logic.Credits.CategoryElement";
    }
  }
  
  public override string ShortTypeName {
    get {
      return "CategoryElement";
    }
  }
  
  public override object CreateInstance ()
  {
    return new CategoryElement ();
  }
  
  public override void Serialize (object obj2Serialize, EndianBinaryWriter writer)
  {
    SerializeInner (obj2Serialize, writer);
  } 
  
  public override void SerializeInner (object obj2Serialize, EndianBinaryWriter writer)
  {
    CategoryElement targetObj2Serialize = obj2Serialize as CategoryElement;
    
    
    // A null Value is written as an empty string, so after a round trip it comes back as "" rather
    // than null.
    writer.Write(targetObj2Serialize.Value!=null?targetObj2Serialize.Value:"");
  }
  
  public override void DeserializeInner(EndianBinaryReader reader, object targetObj)
  {
   CategoryElement targetObj2Serialize = targetObj as CategoryElement;
    
    
    targetObj2Serialize.Value = reader.ReadString();
  }
}
}
