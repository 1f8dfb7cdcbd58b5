/*
 * Turns binary data back into an OptionsScene. DeserializeInner consumes a string, a flagged list
 * of child controls, a layer int, a timeline object, two flags and a player filter, in that order.
 * Serialize delegates output to SerializeInner on BoostSerializer.
 */
using Tomahawk.Runtime.Logic.UI;
using Tomahawk.Serialization.SerialBoost;
using Tomahawk.Serialization.SerialBoost.IO;
using MelmeVan.Logic.UI;
using Tomahawk.Runtime.Canvas;
using Tomahawk.Runtime.Timeline;

namespace BoostSerializers
{
	public class MelmeVan_Logic_UI_OptionsScene : BoostSerializer
	{
      public override string TypeName
		{
         get
         {
				return "MelmeVan.Logic.UI.OptionsScene";
			}
		}

		public override string ShortTypeName
		{
			get
			{
				return "OptionsScene";
			}
		}

		public override object CreateInstance()
		{
			return new OptionsScene();
		}

		public override void Serialize( object obj2Serialize, EndianBinaryWriter writer)
		{
			SerializeInner(obj2Serialize, writer );
			
		}

		public override void DeserializeInner( EndianBinaryReader reader, object targetObj )
		{
			// A targetObj of another type makes obj null, so the next line throws a
			// NullReferenceException.
			OptionsScene obj = targetObj as OptionsScene;
			obj.UIName = reader.ReadString();
			
			// False means a null list and no count in the stream; true means a count and that many
			// controls follow.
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

			
			obj.CanvasLayer = (CanvasManager.CanvasLayers)reader.ReadInt32();
			obj.Timeline = ( DeserializeObjectField<Timeline>( reader ) );
			
			// Because initializers run in written order, reordering these members would change
			// which bytes each field receives.
			obj.InputConfig = new XUIScene.HandleInputConfig
				{ 
					Enabled = reader.ReadBoolean(),
					Keyboard = reader.ReadBoolean(),
					Player = (XUIScene.PlayerInputFilter)reader.ReadInt32(),
				};			
		}
	}
}
