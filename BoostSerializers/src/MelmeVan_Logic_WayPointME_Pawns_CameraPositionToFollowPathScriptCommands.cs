/*
 * Converts several game types to and from a flat binary stream: a waypoint map element, a player
 * controller, a player pawn and a set of script commands. Each class reports the full and short
 * name of the type it handles and creates a default instance of it. SerializeInner writes the
 * members one after another through an EndianBinaryWriter, and DeserializeInner reads them back in
 * the same order with matching read calls, so the two methods of a class must change together.
 * Serialize only forwards to SerializeInner. Null strings are written as empty strings, and nested
 * components and controllers go through the base class's object-field helpers.
 */
namespace BoostSerializers
{
	
    /// <summary>
    /// Stream layout: location, scale and rotation as ten floats, a component list, then ID, Layer,
    /// map orientation, size and position, InitialWayPoint, Active, Next, Height and Speed.
    /// </summary>
    public class MelmeVan_Logic_Map_MapElements_WayPointME : global::Tomahawk.Serialization.SerialBoost.BoostSerializer
    {
        /// <summary>
        /// Full namespace-qualified name of the handled type, given alongside the short form below.
        /// </summary>
        public override string TypeName
		{
			get
			{
				return "MelmeVan.Logic.Map.MapElements.WayPointME";
			}
		}
		
		public override string ShortTypeName
		{
			get
			{
				return "WayPointME";
			}
		}
		
		
		/// <summary>
		/// Creates an object with its constructor defaults. If DeserializeInner then fills it,
		/// every member this serializer does not read keeps that constructor value.
		/// </summary>
		public override object CreateInstance()
		{	
			return new global::MelmeVan.Logic.Map.MapElements.WayPointME();
		}
		
		
		/// <summary>
		/// No header or type tag is added here, so the output is exactly the member sequence that
		/// SerializeInner writes.
		/// </summary>
		public override void Serialize(object obj2Serialize, global::Tomahawk.Serialization.SerialBoost.IO.EndianBinaryWriter writer)
		{
			SerializeInner(obj2Serialize, writer);
		}
		
		
        public override void SerializeInner(object obj2Serialize, global::Tomahawk.Serialization.SerialBoost.IO.EndianBinaryWriter writer)
        {
		
			// The `as` cast gives null for any other type, and the first member access below would
			// then throw, so the caller must pass a WayPointME.
			global::MelmeVan.Logic.Map.MapElements.WayPointME tGameObj = obj2Serialize as global::MelmeVan.Logic.Map.MapElements.WayPointME;
			
				// Vectors are split into single components: location X,Y,Z, then scale X,Y,Z, then
				// rotation X,Y,Z,W. DeserializeInner reads each one with ReadSingle, so these must
				// stay float-sized values.
				writer.Write(tGameObj.DefaultLocation.X);
			
				writer.Write(tGameObj.DefaultLocation.Y);
			
				writer.Write(tGameObj.DefaultLocation.Z);
			
				writer.Write(tGameObj.DefaultScale.X);
			
				writer.Write(tGameObj.DefaultScale.Y);
			
				writer.Write(tGameObj.DefaultScale.Z);
			
				writer.Write(tGameObj.DefaultRotation.X);
			
				writer.Write(tGameObj.DefaultRotation.Y);
			
				writer.Write(tGameObj.DefaultRotation.Z);
			
				writer.Write(tGameObj.DefaultRotation.W);
			
				// This flag separates a null list from an empty one. Null writes only false, while
				// an empty list writes true followed by a count of 0. The two cases read back
				// differently.
				writer.Write(tGameObj.Components != null);
			
				if ( tGameObj.Components != null)
				{
					// The count goes before the elements because it is the only way the reader
					// knows how many components follow.
					writer.Write(tGameObj.Components.Count);
						foreach(global::Tomahawk.Runtime.Logic.XComponent tComp in tGameObj.Components)
						{
							// The base helper writes each component. How a component's concrete
							// type and its contents are encoded is decided there, not in this
							// class.
							SerializeObjectField<global::Tomahawk.Runtime.Logic.XComponent>(writer, tComp);
						}
				}
			
				// A null ID is written as an empty string, so after a round trip it comes back as
				// "" rather than null.
				writer.Write(tGameObj.ID != null ? tGameObj.ID : "");
			
				// The enum is stored as its integer value. Renumbering the MapLayers members would
				// change the meaning of data that is already saved.
				writer.Write((int)tGameObj.Layer);
			
				writer.Write(tGameObj.MapOrientation);
			
				writer.Write(tGameObj.MapSize);
			
				// Only the x and y of MapPosition are stored, in that order.
				writer.Write(tGameObj.MapPosition.x);
			
				writer.Write(tGameObj.MapPosition.y);
			
				// The same null-to-empty rule applies to InitialWayPoint and to Next below.
				writer.Write(tGameObj.InitialWayPoint != null ? tGameObj.InitialWayPoint : "");
			
				writer.Write(tGameObj.Active);
			
				writer.Write(tGameObj.Next != null ? tGameObj.Next : "");
			
				writer.Write(tGameObj.Height);
			
				// Speed is the last member. Anything added after it must also be read after Speed
				// in DeserializeInner.
				writer.Write(tGameObj.Speed);
			
        }

	
		public override void DeserializeInner(global::Tomahawk.Serialization.SerialBoost.IO.EndianBinaryReader reader, object targetObj)
		{
		
			// Same precondition as in SerializeInner: a target of any other type makes the cast
			// null and the first assignment throw.
			global::MelmeVan.Logic.Map.MapElements.WayPointME tGameObj = targetObj as global::MelmeVan.Logic.Map.MapElements.WayPointME;
			
				// Setting a component in place compiles only when DefaultLocation and DefaultScale
				// are fields or class-typed. A struct-typed property would need the
				// copy-then-assign pattern used for DefaultRotation below.
				tGameObj.DefaultLocation.X = reader.ReadSingle();
			
				tGameObj.DefaultLocation.Y = reader.ReadSingle();
			
				tGameObj.DefaultLocation.Z = reader.ReadSingle();
			
				tGameObj.DefaultScale.X = reader.ReadSingle();
			
				tGameObj.DefaultScale.Y = reader.ReadSingle();
			
				tGameObj.DefaultScale.Z = reader.ReadSingle();
			
			// The rotation is built in a local and assigned whole. This works whether
			// DefaultRotation is a field or a property.
			var tDefaultRotation  = new global::Microsoft.Xna.Framework.Quaternion();
			
				tDefaultRotation.X = reader.ReadSingle();
			
				tDefaultRotation.Y = reader.ReadSingle();
			
				tDefaultRotation.Z = reader.ReadSingle();
			
				tDefaultRotation.W = reader.ReadSingle();
			
				tGameObj.DefaultRotation = tDefaultRotation;
			
				// Mirrors the presence flag. True builds a new list and reads a count and that
				// many components, for example 3 reads three objects. False stores null.
				if (reader.ReadBoolean())
				{
					// A fresh list always replaces whatever list the constructor may have created,
					// so no stale components remain.
					tGameObj.Components = new global::Tomahawk.Serialization.SerialBoost.SerializableList<global::Tomahawk.Runtime.Logic.XComponent>();
						// The count is a 32-bit int. If it is zero or negative the loop does not
						// run and the list stays empty.
						int tCompCount = reader.ReadInt32();
						for (int i = 0; i < tCompCount; i++)
						{
							// Components come back through the base helper, in the order they were
							// written.
							var tComp = base.DeserializeObjectField<global::Tomahawk.Runtime.Logic.XComponent>(reader);
							tGameObj.Components.Add(tComp);
						}
				}
				else
				{
					tGameObj.Components = null;
				}
			
				// Yields "" wherever the writer replaced a null ID.
				tGameObj.ID = reader.ReadString();
			
				// Casting the stored int to the enum succeeds even for a value with no named
				// member, so an unknown layer number passes through unchanged.
				tGameObj.Layer = (global::MelmeVan.Logic.Map.MapElement.MapLayers)reader.ReadInt32();
			
				tGameObj.MapOrientation = reader.ReadSingle();
			
				tGameObj.MapSize = reader.ReadSingle();
			
			// Like the rotation, the position struct is filled in a local before being assigned.
			var tMapPosition  = new global::MelmeVan.Logic.Map.MapElement.PositionStruct();
			
				tMapPosition.x = reader.ReadSingle();
			
				tMapPosition.y = reader.ReadSingle();
			
				tGameObj.MapPosition = tMapPosition;
			
				tGameObj.InitialWayPoint = reader.ReadString();
			
				tGameObj.Active = reader.ReadBoolean();
			
				tGameObj.Next = reader.ReadString();
			
				tGameObj.Height = reader.ReadSingle();
			
				// Speed is read last, matching the final write in SerializeInner.
				tGameObj.Speed = reader.ReadSingle();
			
		}
	
    }
	
    /// <summary>
    /// Six floats and nothing else, with no strings, flags or nested objects: Gravity,
    /// JumpVelocity, MovingSpeed, SlidingSpeed, CorrectionValue and UnfrozenTime.
    /// </summary>
    public class MelmeVan_Logic_Pawns_PlayerController : global::Tomahawk.Serialization.SerialBoost.BoostSerializer
    {
        public override string TypeName
		{
			get
			{
				return "MelmeVan.Logic.Pawns.PlayerController";
			}
		}
		
		public override string ShortTypeName
		{
			get
			{
				return "PlayerController";
			}
		}
		
		
		/// <summary>
		/// Members not read by DeserializeInner keep the constructor values set here.
		/// </summary>
		public override object CreateInstance()
		{	
			return new global::MelmeVan.Logic.Pawns.PlayerController();
		}
		
		
		public override void Serialize(object obj2Serialize, global::Tomahawk.Serialization.SerialBoost.IO.EndianBinaryWriter writer)
		{
			SerializeInner(obj2Serialize, writer);
		}
		
		
        public override void SerializeInner(object obj2Serialize, global::Tomahawk.Serialization.SerialBoost.IO.EndianBinaryWriter writer)
        {
		
			// The caller must pass a PlayerController. Any other type makes the cast null, and the
			// first read of Gravity would then throw.
			global::MelmeVan.Logic.Pawns.PlayerController tGameObj = obj2Serialize as global::MelmeVan.Logic.Pawns.PlayerController;
			
				// The write order here is the whole format. Swapping two lines would silently swap
				// the values on load, because every entry is the same size and type.
				writer.Write(tGameObj.Gravity);
			
				writer.Write(tGameObj.JumpVelocity);
			
				writer.Write(tGameObj.MovingSpeed);
			
				writer.Write(tGameObj.SlidingSpeed);
			
				writer.Write(tGameObj.CorrectionValue);
			
				writer.Write(tGameObj.UnfrozenTime);
			
        }

	
		public override void DeserializeInner(global::Tomahawk.Serialization.SerialBoost.IO.EndianBinaryReader reader, object targetObj)
		{
		
			// Same precondition: the target must be a PlayerController.
			global::MelmeVan.Logic.Pawns.PlayerController tGameObj = targetObj as global::MelmeVan.Logic.Pawns.PlayerController;
			
				// Reads mirror the writes one for one, six ReadSingle calls in the same order.
				tGameObj.Gravity = reader.ReadSingle();
			
				tGameObj.JumpVelocity = reader.ReadSingle();
			
				tGameObj.MovingSpeed = reader.ReadSingle();
			
				tGameObj.SlidingSpeed = reader.ReadSingle();
			
				tGameObj.CorrectionValue = reader.ReadSingle();
			
				tGameObj.UnfrozenTime = reader.ReadSingle();
			
		}
	
    }
	
    /// <summary>
    /// The start of the layout matches the waypoint serializer: ten transform floats, then the
    /// flagged component list. After that come the controller, PlatformScale, three strings and
    /// SpeedThreeshold.
    /// </summary>
    public class MelmeVan_Logic_Pawns_PlayerPawn : global::Tomahawk.Serialization.SerialBoost.BoostSerializer
    {
        public override string TypeName
		{
			get
			{
				return "MelmeVan.Logic.Pawns.PlayerPawn";
			}
		}
		
		public override string ShortTypeName
		{
			get
			{
				return "PlayerPawn";
			}
		}
		
		
		public override object CreateInstance()
		{	
			return new global::MelmeVan.Logic.Pawns.PlayerPawn();
		}
		
		
		public override void Serialize(object obj2Serialize, global::Tomahawk.Serialization.SerialBoost.IO.EndianBinaryWriter writer)
		{
			SerializeInner(obj2Serialize, writer);
		}
		
		
        public override void SerializeInner(object obj2Serialize, global::Tomahawk.Serialization.SerialBoost.IO.EndianBinaryWriter writer)
        {
		
			// Requires a PlayerPawn. Any other type makes the cast null and the first member
			// access throw.
			global::MelmeVan.Logic.Pawns.PlayerPawn tGameObj = obj2Serialize as global::MelmeVan.Logic.Pawns.PlayerPawn;
			
				writer.Write(tGameObj.DefaultLocation.X);
			
				writer.Write(tGameObj.DefaultLocation.Y);
			
				writer.Write(tGameObj.DefaultLocation.Z);
			
				writer.Write(tGameObj.DefaultScale.X);
			
				writer.Write(tGameObj.DefaultScale.Y);
			
				writer.Write(tGameObj.DefaultScale.Z);
			
				writer.Write(tGameObj.DefaultRotation.X);
			
				writer.Write(tGameObj.DefaultRotation.Y);
			
				writer.Write(tGameObj.DefaultRotation.Z);
			
				writer.Write(tGameObj.DefaultRotation.W);
			
				// A null list writes only false. A non-null list writes true, the count, then each
				// component.
				writer.Write(tGameObj.Components != null);
			
				if ( tGameObj.Components != null)
				{
					writer.Write(tGameObj.Components.Count);
						foreach(global::Tomahawk.Runtime.Logic.XComponent tComp in tGameObj.Components)
						{
							SerializeObjectField<global::Tomahawk.Runtime.Logic.XComponent>(writer, tComp);
						}
				}
			
						// The controller has no presence flag here, so a null Controller is left
						// to the base helper to encode.
						SerializeObjectField<global::Tomahawk.Runtime.Logic.XController>(writer, tGameObj.Controller);
					
				writer.Write(tGameObj.PlatformScale);
			
				// SpriteId, Animation and Effect each turn null into "", so they never read back
				// as null.
				writer.Write(tGameObj.SpriteId != null ? tGameObj.SpriteId : "");
			
				writer.Write(tGameObj.Animation != null ? tGameObj.Animation : "");
			
				writer.Write(tGameObj.Effect != null ? tGameObj.Effect : "");
			
				// SpeedThreeshold is written last, after the three strings.
				writer.Write(tGameObj.SpeedThreeshold);
			
        }

	
		public override void DeserializeInner(global::Tomahawk.Serialization.SerialBoost.IO.EndianBinaryReader reader, object targetObj)
		{
		
			// Same cast precondition as in SerializeInner.
			global::MelmeVan.Logic.Pawns.PlayerPawn tGameObj = targetObj as global::MelmeVan.Logic.Pawns.PlayerPawn;
			
				// In-place component assignment needs DefaultLocation and DefaultScale to be
				// fields or class-typed, as in the waypoint serializer.
				tGameObj.DefaultLocation.X = reader.ReadSingle();
			
				tGameObj.DefaultLocation.Y = reader.ReadSingle();
			
				tGameObj.DefaultLocation.Z = reader.ReadSingle();
			
				tGameObj.DefaultScale.X = reader.ReadSingle();
			
				tGameObj.DefaultScale.Y = reader.ReadSingle();
			
				tGameObj.DefaultScale.Z = reader.ReadSingle();
			
			// The rotation is copied in as a whole struct after its four floats are read.
			var tDefaultRotation  = new global::Microsoft.Xna.Framework.Quaternion();
			
				tDefaultRotation.X = reader.ReadSingle();
			
				tDefaultRotation.Y = reader.ReadSingle();
			
				tDefaultRotation.Z = reader.ReadSingle();
			
				tDefaultRotation.W = reader.ReadSingle();
			
				tGameObj.DefaultRotation = tDefaultRotation;
			
				// True gives a new list holding the counted components. False sets Components to
				// null, so an empty list and a null list stay distinct.
				if (reader.ReadBoolean())
				{
					tGameObj.Components = new global::Tomahawk.Serialization.SerialBoost.SerializableList<global::Tomahawk.Runtime.Logic.XComponent>();
						int tCompCount = reader.ReadInt32();
						for (int i = 0; i < tCompCount; i++)
						{
							var tComp = base.DeserializeObjectField<global::Tomahawk.Runtime.Logic.XComponent>(reader);
							tGameObj.Components.Add(tComp);
						}
				}
				else
				{
					tGameObj.Components = null;
				}
			
					// Reads back whatever the base helper wrote for the controller, including any
					// null encoding it uses.
					tGameObj.Controller = base.DeserializeObjectField<global::Tomahawk.Runtime.Logic.XController>(reader);
				
				tGameObj.PlatformScale = reader.ReadSingle();
			
				// The strings come back in write order, SpriteId, Animation, then Effect, with ""
				// for any that were null.
				tGameObj.SpriteId = reader.ReadString();
			
				tGameObj.Animation = reader.ReadString();
			
				tGameObj.Effect = reader.ReadString();
			
				// SpeedThreeshold is the final float.
				tGameObj.SpeedThreeshold = reader.ReadSingle();
			
		}
	
    }
	
    /// <summary>
    /// The only member stored is MapElementID, written as "" when null.
    /// </summary>
    public class MelmeVan_Logic_Scripts_Commands_CameraPositionScriptCommand : global::Tomahawk.Serialization.SerialBoost.BoostSerializer
    {
        public override string TypeName
		{
			get
			{
				return "MelmeVan.Logic.Scripts.Commands.CameraPositionScriptCommand";
			}
		}
		
		public override string ShortTypeName
		{
			get
			{
				return "CameraPositionScriptCommand";
			}
		}
		
		
		public override object CreateInstance()
		{	
			return new global::MelmeVan.Logic.Scripts.Commands.CameraPositionScriptCommand();
		}
		
		
		public override void Serialize(object obj2Serialize, global::Tomahawk.Serialization.SerialBoost.IO.EndianBinaryWriter writer)
		{
			SerializeInner(obj2Serialize, writer);
		}
		
		
        public override void SerializeInner(object obj2Serialize, global::Tomahawk.Serialization.SerialBoost.IO.EndianBinaryWriter writer)
        {
		
			// The caller must pass a CameraPositionScriptCommand, or the cast gives null and the
			// member access throws.
			global::MelmeVan.Logic.Scripts.Commands.CameraPositionScriptCommand tGameObj = obj2Serialize as global::MelmeVan.Logic.Scripts.Commands.CameraPositionScriptCommand;
			
				writer.Write(tGameObj.MapElementID != null ? tGameObj.MapElementID : "");
			
        }

	
		public override void DeserializeInner(global::Tomahawk.Serialization.SerialBoost.IO.EndianBinaryReader reader, object targetObj)
		{
		
			global::MelmeVan.Logic.Scripts.Commands.CameraPositionScriptCommand tGameObj = targetObj as global::MelmeVan.Logic.Scripts.Commands.CameraPositionScriptCommand;
			
				// A null MapElementID comes back as "".
				tGameObj.MapElementID = reader.ReadString();
			
		}
	
    }
	
    /// <summary>
    /// Layout: MapElementID string, then Zoom and Speed as floats.
    /// </summary>
    public class MelmeVan_Logic_Scripts_Commands_CameraZoomScriptCommand : global::Tomahawk.Serialization.SerialBoost.BoostSerializer
    {
        public override string TypeName
		{
			get
			{
				return "MelmeVan.Logic.Scripts.Commands.CameraZoomScriptCommand";
			}
		}
		
		public override string ShortTypeName
		{
			get
			{
				return "CameraZoomScriptCommand";
			}
		}
		
		
		public override object CreateInstance()
		{	
			return new global::MelmeVan.Logic.Scripts.Commands.CameraZoomScriptCommand();
		}
		
		
		public override void Serialize(object obj2Serialize, global::Tomahawk.Serialization.SerialBoost.IO.EndianBinaryWriter writer)
		{
			SerializeInner(obj2Serialize, writer);
		}
		
		
        public override void SerializeInner(object obj2Serialize, global::Tomahawk.Serialization.SerialBoost.IO.EndianBinaryWriter writer)
        {
		
			// Requires a CameraZoomScriptCommand. The ID is written first, then Zoom before Speed.
			global::MelmeVan.Logic.Scripts.Commands.CameraZoomScriptCommand tGameObj = obj2Serialize as global::MelmeVan.Logic.Scripts.Commands.CameraZoomScriptCommand;
			
				writer.Write(tGameObj.MapElementID != null ? tGameObj.MapElementID : "");
			
				writer.Write(tGameObj.Zoom);
			
				writer.Write(tGameObj.Speed);
			
        }

	
		public override void DeserializeInner(global::Tomahawk.Serialization.SerialBoost.IO.EndianBinaryReader reader, object targetObj)
		{
		
			global::MelmeVan.Logic.Scripts.Commands.CameraZoomScriptCommand tGameObj = targetObj as global::MelmeVan.Logic.Scripts.Commands.CameraZoomScriptCommand;
			
				// The order must match the writes. Reading Speed before Zoom would swap them
				// without any error, because both are floats.
				tGameObj.MapElementID = reader.ReadString();
			
				tGameObj.Zoom = reader.ReadSingle();
			
				tGameObj.Speed = reader.ReadSingle();
			
		}
	
    }
	
    /// <summary>
    /// Layout: MapElementID and SpriteID as strings, with null written as "", then the
    /// WaitForAnimationFinished bool.
    /// </summary>
    public class MelmeVan_Logic_Scripts_Commands_ChangeSpriteScriptCommand : global::Tomahawk.Serialization.SerialBoost.BoostSerializer
    {
        public override string TypeName
		{
			get
			{
				return "MelmeVan.Logic.Scripts.Commands.ChangeSpriteScriptCommand";
			}
		}
		
		public override string ShortTypeName
		{
			get
			{
				return "ChangeSpriteScriptCommand";
			}
		}
		
		
		public override object CreateInstance()
		{	
			return new global::MelmeVan.Logic.Scripts.Commands.ChangeSpriteScriptCommand();
		}
		
		
		public override void Serialize(object obj2Serialize, global::Tomahawk.Serialization.SerialBoost.IO.EndianBinaryWriter writer)
		{
			SerializeInner(obj2Serialize, writer);
		}
		
		
        public override void SerializeInner(object obj2Serialize, global::Tomahawk.Serialization.SerialBoost.IO.EndianBinaryWriter writer)
        {
		
			// Requires a ChangeSpriteScriptCommand. Both strings go through the null-to-empty
			// rule.
			global::MelmeVan.Logic.Scripts.Commands.ChangeSpriteScriptCommand tGameObj = obj2Serialize as global::MelmeVan.Logic.Scripts.Commands.ChangeSpriteScriptCommand;
			
				writer.Write(tGameObj.MapElementID != null ? tGameObj.MapElementID : "");
			
				writer.Write(tGameObj.SpriteID != null ? tGameObj.SpriteID : "");
			
				writer.Write(tGameObj.WaitForAnimationFinished);
			
        }

	
		public override void DeserializeInner(global::Tomahawk.Serialization.SerialBoost.IO.EndianBinaryReader reader, object targetObj)
		{
		
			global::MelmeVan.Logic.Scripts.Commands.ChangeSpriteScriptCommand tGameObj = targetObj as global::MelmeVan.Logic.Scripts.Commands.ChangeSpriteScriptCommand;
			
				// The two strings are read in write order, ID first, then SpriteID.
				tGameObj.MapElementID = reader.ReadString();
			
				tGameObj.SpriteID = reader.ReadString();
			
				tGameObj.WaitForAnimationFinished = reader.ReadBoolean();
			
		}
	
    }
	
    /// <summary>
    /// Layout: MapElementID string, then the KickOutToMainMenu bool.
    /// </summary>
    public class MelmeVan_Logic_Scripts_Commands_CheckTrialCommand : global::Tomahawk.Serialization.SerialBoost.BoostSerializer
    {
        public override string TypeName
		{
			get
			{
				return "MelmeVan.Logic.Scripts.Commands.CheckTrialCommand";
			}
		}
		
		public override string ShortTypeName
		{
			get
			{
				return "CheckTrialCommand";
			}
		}
		
		
		public override object CreateInstance()
		{	
			return new global::MelmeVan.Logic.Scripts.Commands.CheckTrialCommand();
		}
		
		
		public override void Serialize(object obj2Serialize, global::Tomahawk.Serialization.SerialBoost.IO.EndianBinaryWriter writer)
		{
			SerializeInner(obj2Serialize, writer);
		}
		
		
        public override void SerializeInner(object obj2Serialize, global::Tomahawk.Serialization.SerialBoost.IO.EndianBinaryWriter writer)
        {
		
			// Requires a CheckTrialCommand. Any other type makes the cast null.
			global::MelmeVan.Logic.Scripts.Commands.CheckTrialCommand tGameObj = obj2Serialize as global::MelmeVan.Logic.Scripts.Commands.CheckTrialCommand;
			
				writer.Write(tGameObj.MapElementID != null ? tGameObj.MapElementID : "");
			
				writer.Write(tGameObj.KickOutToMainMenu);
			
        }

	
		public override void DeserializeInner(global::Tomahawk.Serialization.SerialBoost.IO.EndianBinaryReader reader, object targetObj)
		{
		
			global::MelmeVan.Logic.Scripts.Commands.CheckTrialCommand tGameObj = targetObj as global::MelmeVan.Logic.Scripts.Commands.CheckTrialCommand;
			
				// The ID is read first, then the flag, mirroring the writes.
				tGameObj.MapElementID = reader.ReadString();
			
				tGameObj.KickOutToMainMenu = reader.ReadBoolean();
			
		}
	
    }
	
    /// <summary>
    /// Layout: MapElementID string, then the Enable bool. The two serializers after this one write
    /// the same shape, so the bytes alone cannot tell these three commands apart.
    /// </summary>
    public class MelmeVan_Logic_Scripts_Commands_EnablePlayerControlScriptCommand : global::Tomahawk.Serialization.SerialBoost.BoostSerializer
    {
        public override string TypeName
		{
			get
			{
				return "MelmeVan.Logic.Scripts.Commands.EnablePlayerControlScriptCommand";
			}
		}
		
		public override string ShortTypeName
		{
			get
			{
				return "EnablePlayerControlScriptCommand";
			}
		}
		
		
		public override object CreateInstance()
		{	
			return new global::MelmeVan.Logic.Scripts.Commands.EnablePlayerControlScriptCommand();
		}
		
		
		public override void Serialize(object obj2Serialize, global::Tomahawk.Serialization.SerialBoost.IO.EndianBinaryWriter writer)
		{
			SerializeInner(obj2Serialize, writer);
		}
		
		
        public override void SerializeInner(object obj2Serialize, global::Tomahawk.Serialization.SerialBoost.IO.EndianBinaryWriter writer)
        {
		
			// Requires an EnablePlayerControlScriptCommand.
			global::MelmeVan.Logic.Scripts.Commands.EnablePlayerControlScriptCommand tGameObj = obj2Serialize as global::MelmeVan.Logic.Scripts.Commands.EnablePlayerControlScriptCommand;
			
				writer.Write(tGameObj.MapElementID != null ? tGameObj.MapElementID : "");
			
				writer.Write(tGameObj.Enable);
			
        }

	
		public override void DeserializeInner(global::Tomahawk.Serialization.SerialBoost.IO.EndianBinaryReader reader, object targetObj)
		{
		
			global::MelmeVan.Logic.Scripts.Commands.EnablePlayerControlScriptCommand tGameObj = targetObj as global::MelmeVan.Logic.Scripts.Commands.EnablePlayerControlScriptCommand;
			
				// The ID is read first, then Enable.
				tGameObj.MapElementID = reader.ReadString();
			
				tGameObj.Enable = reader.ReadBoolean();
			
		}
	
    }
	
    /// <summary>
    /// Same string-then-bool layout as the player-control command. Only the type handled differs.
    /// </summary>
    public class MelmeVan_Logic_Scripts_Commands_EnableScriptCommand : global::Tomahawk.Serialization.SerialBoost.BoostSerializer
    {
        public override string TypeName
		{
			get
			{
				return "MelmeVan.Logic.Scripts.Commands.EnableScriptCommand";
			}
		}
		
		public override string ShortTypeName
		{
			get
			{
				return "EnableScriptCommand";
			}
		}
		
		
		public override object CreateInstance()
		{	
			return new global::MelmeVan.Logic.Scripts.Commands.EnableScriptCommand();
		}
		
		
		public override void Serialize(object obj2Serialize, global::Tomahawk.Serialization.SerialBoost.IO.EndianBinaryWriter writer)
		{
			SerializeInner(obj2Serialize, writer);
		}
		
		
        public override void SerializeInner(object obj2Serialize, global::Tomahawk.Serialization.SerialBoost.IO.EndianBinaryWriter writer)
        {
		
			// Requires an EnableScriptCommand.
			global::MelmeVan.Logic.Scripts.Commands.EnableScriptCommand tGameObj = obj2Serialize as global::MelmeVan.Logic.Scripts.Commands.EnableScriptCommand;
			
				writer.Write(tGameObj.MapElementID != null ? tGameObj.MapElementID : "");
			
				writer.Write(tGameObj.Enable);
			
        }

	
		public override void DeserializeInner(global::Tomahawk.Serialization.SerialBoost.IO.EndianBinaryReader reader, object targetObj)
		{
		
			global::MelmeVan.Logic.Scripts.Commands.EnableScriptCommand tGameObj = targetObj as global::MelmeVan.Logic.Scripts.Commands.EnableScriptCommand;
			
				// The ID is read first, then Enable.
				tGameObj.MapElementID = reader.ReadString();
			
				tGameObj.Enable = reader.ReadBoolean();
			
		}
	
    }
	
    /// <summary>
    /// Same string-then-bool layout again, this time for the trigger command.
    /// </summary>
    public class MelmeVan_Logic_Scripts_Commands_EnableTriggerScriptCommand : global::Tomahawk.Serialization.SerialBoost.BoostSerializer
    {
        public override string TypeName
		{
			get
			{
				return "MelmeVan.Logic.Scripts.Commands.EnableTriggerScriptCommand";
			}
		}
		
		public override string ShortTypeName
		{
			get
			{
				return "EnableTriggerScriptCommand";
			}
		}
		
		
		public override object CreateInstance()
		{	
			return new global::MelmeVan.Logic.Scripts.Commands.EnableTriggerScriptCommand();
		}
		
		
		public override void Serialize(object obj2Serialize, global::Tomahawk.Serialization.SerialBoost.IO.EndianBinaryWriter writer)
		{
			SerializeInner(obj2Serialize, writer);
		}
		
		
        public override void SerializeInner(object obj2Serialize, global::Tomahawk.Serialization.SerialBoost.IO.EndianBinaryWriter writer)
        {
		
			// Requires an EnableTriggerScriptCommand.
			global::MelmeVan.Logic.Scripts.Commands.EnableTriggerScriptCommand tGameObj = obj2Serialize as global::MelmeVan.Logic.Scripts.Commands.EnableTriggerScriptCommand;
			
				writer.Write(tGameObj.MapElementID != null ? tGameObj.MapElementID : "");
			
				writer.Write(tGameObj.Enable);
			
        }

	
		public override void DeserializeInner(global::Tomahawk.Serialization.SerialBoost.IO.EndianBinaryReader reader, object targetObj)
		{
		
			global::MelmeVan.Logic.Scripts.Commands.EnableTriggerScriptCommand tGameObj = targetObj as global::MelmeVan.Logic.Scripts.Commands.EnableTriggerScriptCommand;
			
				// The ID is read first, then Enable.
				tGameObj.MapElementID = reader.ReadString();
			
				tGameObj.Enable = reader.ReadBoolean();
			
		}
	
    }
	
    /// <summary>
    /// Layout: MapElementID string, then fakeParam. DeserializeInner reads fakeParam with
    /// ReadInt32, so it must stay a 32-bit integer for the round trip to line up.
    /// </summary>
    public class MelmeVan_Logic_Scripts_Commands_EndGameScriptCommand : global::Tomahawk.Serialization.SerialBoost.BoostSerializer
    {
        public override string TypeName
		{
			get
			{
				return "MelmeVan.Logic.Scripts.Commands.EndGameScriptCommand";
			}
		}
		
		public override string ShortTypeName
		{
			get
			{
				return "EndGameScriptCommand";
			}
		}
		
		
		public override object CreateInstance()
		{	
			return new global::MelmeVan.Logic.Scripts.Commands.EndGameScriptCommand();
		}
		
		
		public override void Serialize(object obj2Serialize, global::Tomahawk.Serialization.SerialBoost.IO.EndianBinaryWriter writer)
		{
			SerializeInner(obj2Serialize, writer);
		}
		
		
        public override void SerializeInner(object obj2Serialize, global::Tomahawk.Serialization.SerialBoost.IO.EndianBinaryWriter writer)
        {
		
			// Requires an EndGameScriptCommand.
			global::MelmeVan.Logic.Scripts.Commands.EndGameScriptCommand tGameObj = obj2Serialize as global::MelmeVan.Logic.Scripts.Commands.EndGameScriptCommand;
			
				writer.Write(tGameObj.MapElementID != null ? tGameObj.MapElementID : "");
			
				writer.Write(tGameObj.fakeParam);
			
        }

	
		public override void DeserializeInner(global::Tomahawk.Serialization.SerialBoost.IO.EndianBinaryReader reader, object targetObj)
		{
		
			global::MelmeVan.Logic.Scripts.Commands.EndGameScriptCommand tGameObj = targetObj as global::MelmeVan.Logic.Scripts.Commands.EndGameScriptCommand;
			
				tGameObj.MapElementID = reader.ReadString();
			
				// fakeParam is read as a 32-bit integer to match the writer's int overload.
				tGameObj.fakeParam = reader.ReadInt32();
			
		}
	
    }
	
    /// <summary>
    /// Layout: MapElementID and WayPoint as strings, with null written as "", then the Wait bool.
    /// </summary>
    public class MelmeVan_Logic_Scripts_Commands_FollowPathScriptCommand : global::Tomahawk.Serialization.SerialBoost.BoostSerializer
    {
        public override string TypeName
		{
			get
			{
				return "MelmeVan.Logic.Scripts.Commands.FollowPathScriptCommand";
			}
		}
		
		public override string ShortTypeName
		{
			get
			{
				return "FollowPathScriptCommand";
			}
		}
		
		
		public override object CreateInstance()
		{	
			return new global::MelmeVan.Logic.Scripts.Commands.FollowPathScriptCommand();
		}
		
		
		public override void Serialize(object obj2Serialize, global::Tomahawk.Serialization.SerialBoost.IO.EndianBinaryWriter writer)
		{
			SerializeInner(obj2Serialize, writer);
		}
		
		
        public override void SerializeInner(object obj2Serialize, global::Tomahawk.Serialization.SerialBoost.IO.EndianBinaryWriter writer)
        {
		
			// Requires a FollowPathScriptCommand. Both strings go through the null-to-empty rule.
			global::MelmeVan.Logic.Scripts.Commands.FollowPathScriptCommand tGameObj = obj2Serialize as global::MelmeVan.Logic.Scripts.Commands.FollowPathScriptCommand;
			
				writer.Write(tGameObj.MapElementID != null ? tGameObj.MapElementID : "");
			
				writer.Write(tGameObj.WayPoint != null ? tGameObj.WayPoint : "");
			
				writer.Write(tGameObj.Wait);
			
        }

	
		public override void DeserializeInner(global::Tomahawk.Serialization.SerialBoost.IO.EndianBinaryReader reader, object targetObj)
		{
		
			global::MelmeVan.Logic.Scripts.Commands.FollowPathScriptCommand tGameObj = targetObj as global::MelmeVan.Logic.Scripts.Commands.FollowPathScriptCommand;
			
				// The ID, WayPoint and Wait are read in the same order they were written.
				tGameObj.MapElementID = reader.ReadString();
			
				tGameObj.WayPoint = reader.ReadString();
			
				tGameObj.Wait = reader.ReadBoolean();
			
		}
	
    }

}
