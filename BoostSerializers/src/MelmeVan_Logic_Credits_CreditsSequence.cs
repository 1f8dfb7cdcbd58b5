/*
 * Writes and reads a CreditsSequence, whose only stored content is its Elements list. Each element
 * goes through the base class's SerializeObjectField and DeserializeObjectField, so the element's
 * own serializer handles its fields. CreateInstance gives the empty sequence that DeserializeInner
 * fills.
 */
using System;
using Tomahawk.Serialization.SerialBoost;
using Tomahawk.Serialization.SerialBoost.Target;

using Tomahawk.Serialization.SerialBoost.IO;

using MelmeVan.Logic.Credits;

namespace BoostSerializers{
public class MelmeVan_Logic_Credits_CreditsSequence : BoostSerializer
{
  
  public override string TypeName {
    get {
      return "MelmeVan.Logic.Credits.CreditsSequence";
    }
  }
  
  public override string ShortTypeName {
    get {
      return "CreditsSequence";
    }
  }
  
  public override object CreateInstance ()
  {
    return new CreditsSequence ();
  }
  
  public override void Serialize (object obj2Serialize, EndianBinaryWriter writer)
  {
    SerializeInner (obj2Serialize, writer);
  } 
  
  public override void SerializeInner (object obj2Serialize, EndianBinaryWriter writer)
  {
    CreditsSequence targetObj2Serialize = obj2Serialize as CreditsSequence;
    
    
    // The layout is a presence flag, then, only if it is true, the Int32 count and each element. A
    // null list writes just false, while an empty list writes true and 0.
    writer.Write (targetObj2Serialize.Elements!=null);
    if (targetObj2Serialize.Elements!=null) {
     
    writer.Write (targetObj2Serialize.Elements.Count);
    foreach (CreditsElement item_Elements in targetObj2Serialize.Elements)
      base.SerializeObjectField<CreditsElement>(writer, item_Elements);
    }     
  }
  
   public override void DeserializeInner(EndianBinaryReader reader, object targetObj)
  {
   CreditsSequence targetObj2Serialize = targetObj as CreditsSequence;
    
    
    // The read mirrors the write: false sets Elements to null, and with true a count of 2 reads
    // two elements in their stored order.
    if (reader.ReadBoolean())
    {
    targetObj2Serialize.Elements = new SerializableList<CreditsElement>();
    int count_Elements = reader.ReadInt32();
    while (count_Elements-->0)
    {
      CreditsElement child_Elements = base.DeserializeObjectField<CreditsElement>(reader);
      targetObj2Serialize.Elements.Add(child_Elements);
    }
    }
    else
    {
    targetObj2Serialize.Elements = null;
    }
  }
}
}
