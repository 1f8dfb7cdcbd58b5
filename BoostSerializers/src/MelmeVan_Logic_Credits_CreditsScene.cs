/*
 * Rebuilds a CreditsScene from a stream: CreateInstance supplies the empty scene, and
 * DeserializeInner fills its fields in a fixed order. Writing is left to the SerializeInner this
 * class inherits, since Serialize just calls it. The bytes read here therefore have to line up
 * with what that method writes.
 */
using Tomahawk.Serialization.SerialBoost;
using Tomahawk.Serialization.SerialBoost.Target;

using Tomahawk.Serialization.SerialBoost.IO;

using Tomahawk.Runtime.Logic.UI;
using MelmeVan.Logic.Credits;

namespace BoostSerializers{
public class MelmeVan_Logic_Credits_CreditsScene : BoostSerializer
{
  
  public override string TypeName {
    get {
      return "MelmeVan.Logic.Credits.CreditsScene";
    }
  }
  
  public override string ShortTypeName {
    get {
      return "CreditsScene";
    }
  }
  
  public override object CreateInstance ()
  {
    return new CreditsScene ();
  }
  
  public override void Serialize (object obj2Serialize, EndianBinaryWriter writer)
  {
    SerializeInner (obj2Serialize, writer);
  } 
  
   public override void DeserializeInner(EndianBinaryReader reader, object targetObj)
  {
   CreditsScene targetObj2Serialize = targetObj as CreditsScene;
    
    
    targetObj2Serialize.UIName = reader.ReadString();
    // A leading flag tells whether ChildControls existed. False leaves it null; true is followed
    // by an Int32 count and that many controls, each read through DeserializeObjectField.
    if (reader.ReadBoolean())
    {
    targetObj2Serialize.ChildControls = new SerializableList<XUIControl>();
    int count_ChildControls = reader.ReadInt32();
    while (count_ChildControls-->0)
    {
      XUIControl child_ChildControls = base.DeserializeObjectField<XUIControl>(reader);
      targetObj2Serialize.ChildControls.Add(child_ChildControls);
    }
    }
    else
    {
    targetObj2Serialize.ChildControls = null;
    }
    // The canvas layer enum is stored as its Int32 value and cast back here.
    targetObj2Serialize.CanvasLayer = (Tomahawk.Runtime.Canvas.CanvasManager.CanvasLayers)reader.ReadInt32();
    targetObj2Serialize.Timeline = base.DeserializeObjectField<Tomahawk.Runtime.Timeline.Timeline>(reader);
    
    // InputConfig is filled in a local from two booleans and an Int32 player filter, in that
    // order, then assigned to the scene as one value.
    XUIScene.HandleInputConfig FakeFilled_InputConfig = new XUIScene.HandleInputConfig();
    FakeFilled_InputConfig.Enabled = reader.ReadBoolean();
    FakeFilled_InputConfig.Keyboard = reader.ReadBoolean();
    FakeFilled_InputConfig.Player = (XUIScene.PlayerInputFilter)reader.ReadInt32();
    targetObj2Serialize.InputConfig = FakeFilled_InputConfig;
    targetObj2Serialize.SequenceArchetype = reader.ReadString();
  }
}
}
