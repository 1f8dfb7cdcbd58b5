/*
 * Round-trips a SeparatorElement through its Value string alone. Serialize forwards to
 * SerializeInner, and DeserializeInner fills the blank instance made by CreateInstance.
 */
using Tomahawk.Serialization.SerialBoost;
using Tomahawk.Serialization.SerialBoost.Target;

using Tomahawk.Serialization.SerialBoost.IO;

using MelmeVan.Logic.Credits;

namespace BoostSerializers{
public class MelmeVan_Logic_Credits_SeparatorElement : BoostSerializer
{
  
  public override string TypeName {
    get {
      return "MelmeVan.Logic.Credits.SeparatorElement";
    }
  }
  
  public override string ShortTypeName {
    get {
      return "SeparatorElement";
    }
  }
  
  public override object CreateInstance ()
  {
    return new SeparatorElement ();
  }
  
  public override void Serialize (object obj2Serialize, EndianBinaryWriter writer)
  {
    SerializeInner (obj2Serialize, writer);
  } 
  
  public override void SerializeInner (object obj2Serialize, EndianBinaryWriter writer)
  {
    SeparatorElement targetObj2Serialize = obj2Serialize as SeparatorElement;
    
    
    // Null is swapped for an empty string before writing, so a separator with no Value reads back
    // with Value set to "".
    writer.Write(targetObj2Serialize.Value!=null?targetObj2Serialize.Value:"");
  }
  
  public override void DeserializeInner(EndianBinaryReader reader, object targetObj)
  {
   SeparatorElement targetObj2Serialize = targetObj as SeparatorElement;
    
    
    // targetObj has to be a SeparatorElement; any other type makes the as-cast give null and this
    // assignment throw.
    targetObj2Serialize.Value = reader.ReadString();
  }
}
}
