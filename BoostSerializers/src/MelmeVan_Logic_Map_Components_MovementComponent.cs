/*
 * Stores a MovementComponent as nine values covering gravity, jumping, moving speed and maximum
 * fall speed, read back as single-precision numbers. SerializeInner writes them and
 * DeserializeInner reads them in the same fixed sequence. No count, flag or name marks them, so
 * only the position in the stream says which field is which.
 */
using Tomahawk.Serialization.SerialBoost;
using Tomahawk.Serialization.SerialBoost.Target;

using Tomahawk.Serialization.SerialBoost.IO;

using MelmeVan.Logic.Map.Components;

namespace BoostSerializers{
public class MelmeVan_Logic_Map_Components_MovementComponent : BoostSerializer
{
  
  public override string TypeName {
    get {
      return "MelmeVan.Logic.Map.Components.MovementComponent";
    }
  }
  
  public override string ShortTypeName {
    get {
      return "MovementComponent";
    }
  }
  
  public override object CreateInstance ()
  {
    return new MovementComponent ();
  }
  
  public override void Serialize (object obj2Serialize, EndianBinaryWriter writer)
  {
    SerializeInner (obj2Serialize, writer);
  } 
  
  public override void SerializeInner (object obj2Serialize, EndianBinaryWriter writer)
  {
    MovementComponent targetObj2Serialize = obj2Serialize as MovementComponent;
    
    
    // This order is the format. If JumpVelocity were written before Gravity without the matching
    // change below, reading would put JumpVelocity's value into Gravity and shift nothing else
    // back into place.
    writer.Write(targetObj2Serialize.Gravity);
    writer.Write(targetObj2Serialize.JumpVelocity);
    writer.Write(targetObj2Serialize.MovingSpeed);
    writer.Write(targetObj2Serialize.WalkJumpSpeed);
    writer.Write(targetObj2Serialize.JumpAirThreeshold);
    writer.Write(targetObj2Serialize.JumpTimeThresshold);
    writer.Write(targetObj2Serialize.JumpStartDuration);
    writer.Write(targetObj2Serialize.JumpEndDuration);
    writer.Write(targetObj2Serialize.MaxFallSpeed);
  }
  
  public override void DeserializeInner(EndianBinaryReader reader, object targetObj)
  {
   MovementComponent targetObj2Serialize = targetObj as MovementComponent;
    
    
    // Each ReadSingle consumes the next value, so these nine reads must stay in the same order as
    // the writes above.
    targetObj2Serialize.Gravity = reader.ReadSingle ();
    targetObj2Serialize.JumpVelocity = reader.ReadSingle ();
    targetObj2Serialize.MovingSpeed = reader.ReadSingle ();
    targetObj2Serialize.WalkJumpSpeed = reader.ReadSingle ();
    targetObj2Serialize.JumpAirThreeshold = reader.ReadSingle ();
    targetObj2Serialize.JumpTimeThresshold = reader.ReadSingle ();
    targetObj2Serialize.JumpStartDuration = reader.ReadSingle ();
    targetObj2Serialize.JumpEndDuration = reader.ReadSingle ();
    targetObj2Serialize.MaxFallSpeed = reader.ReadSingle ();
  }
}
}
