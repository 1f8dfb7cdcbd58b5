/*
 * Keeps a LineElement as one string, its Value. CreateInstance makes the blank element,
 * DeserializeInner sets Value from the stream, and Serialize just forwards to SerializeInner.
 */
using Tomahawk.Serialization.SerialBoost;
using Tomahawk.Serialization.SerialBoost.Target;

using Tomahawk.Serialization.SerialBoost.IO;

using MelmeVan.Logic.Credits;

namespace BoostSerializers{
public class MelmeVan_Logic_Credits_LineElement : BoostSerializer
{
  
  public override string TypeName {
    get {
      return "MelmeVan.Logic.Credits.LineElement";
    }
  }
  
  public override string ShortTypeName {
    get {
      return "LineElement";
    }
  }
  
  public override object CreateInstance ()
  {
    return new LineElement ();
  }
  
  public override void Serialize (object obj2Serialize, EndianBinaryWriter writer)
  {
    SerializeInner (obj2Serialize, writer);
  } 
  
  public override void SerializeInner (object obj2Serialize, EndianBinaryWriter writer)
  {
    LineElement targetObj2Serialize = obj2Serialize as LineElement;
    
    
    // Writing "" in place of null means a null Value is restored as an empty string.
    writer.Write(targetObj2Serialize.Value!=null?targetObj2Serialize.Value:"");
  }
  
  public override void DeserializeInner(EndianBinaryReader reader, object targetObj)
  {
   LineElement targetObj2Serialize = targetObj as LineElement;
    
    
    // The whole record is this one string, so nothing may be read before or after it.
    targetObj2Serialize.Value = reader.ReadString();
  }
}
}
