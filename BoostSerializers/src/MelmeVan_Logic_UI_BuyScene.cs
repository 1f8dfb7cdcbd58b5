/*
 * Restores a BuyScene from binary data. DeserializeInner reads the name, an optional list of child
 * controls, the canvas layer, a timeline and the input settings, strictly in that order. Writing
 * is handed to the base SerializeInner through Serialize.
 */
using Tomahawk.Runtime.Logic.UI;
using Tomahawk.Serialization.SerialBoost;
using Tomahawk.Serialization.SerialBoost.IO;
using MelmeVan.Logic.UI;
using Tomahawk.Runtime.Canvas;
using Tomahawk.Runtime.Timeline;

namespace BoostSerializers
{
	public class MelmeVan_Logic_UI_BuyScene : BoostSerializer
	{
      public override string TypeName
		{
         get
         {
				return "MelmeVan.Logic.UI.BuyScene";
			}
		}

		public override string ShortTypeName
		{
			get
			{
				return "BuyScene";
			}
		}

		public override object CreateInstance()
		{
			return new BuyScene();
		}

		public override void Serialize( object obj2Serialize, EndianBinaryWriter writer)
		{
			SerializeInner(obj2Serialize, writer );
			
		}

		public override void DeserializeInner( EndianBinaryReader reader, object targetObj )
		{
			// If targetObj is not a BuyScene, obj is null and the first assignment throws a
			// NullReferenceException.
			BuyScene obj = targetObj as BuyScene;
			obj.UIName = reader.ReadString();
			
			// When this flag is true, a 32-bit count follows; when it is false, nothing for the
			// list is read and ChildControls stays null.
			if ( reader.ReadBoolean() )
			{
				
				obj.ChildControls = new SerializableList<XUIControl>();
				int ChildControlsCount = reader.ReadInt32();
				while ( ChildControlsCount > 0 )
				{
					XUIControl temp = DeserializeObjectField<XUIControl>( reader );
					obj.ChildControls.Add( temp );
					--ChildControlsCount;
				}
			}
			else
			{
				obj.ChildControls = null;
			}

			
			// The layer is stored as a 32-bit int and cast straight to the enum, so any integer
			// value is accepted.
			obj.CanvasLayer = (CanvasManager.CanvasLayers)reader.ReadInt32();
			obj.Timeline = ( DeserializeObjectField<Timeline>( reader ) );
			
			obj.InputConfig = new XUIScene.HandleInputConfig
				{ 
					Enabled = reader.ReadBoolean(),
					Keyboard = reader.ReadBoolean(),
					Player = (XUIScene.PlayerInputFilter)reader.ReadInt32(),
				};			
		}
	}
}
