using System;
using System.Linq;
using Tomahawk.Serialization.SerialBoost;
using Tomahawk.Serialization.SerialBoost.IO;
using MelmeVan.Logic;
using MelmeVan.Logic.Map.MapElements;


namespace BoostSerializers
{
	#region Boost serializers

#if !PUBLISH_RELEASE
    public class MelmeVan_Logic_Map_MapElements_EndPointME : BoostSerializer
    {
        #region Type info
        
        public override string TypeName
        {
            get
            {
                return "MelmeVan.Logic.Map.MapElements.EndPointME";
            }
        }
        
        public override string ShortTypeName
        {
            get
            {
                return "EndPointME";
            }
        }
        #endregion


        public override object CreateInstance()
        {
            return new MelmeVan.Logic.Map.MapElements.EndPointME();
        }

        #region Serializing

        public override void Serialize(object obj2Serialize, EndianBinaryWriter writer)
        {
            SerializeInner(obj2Serialize, writer);
        }

        public override void SerializeInner(object obj2Serialize, EndianBinaryWriter writer)
        {
            var instance_cast = obj2Serialize as MelmeVan.Logic.Map.MapElements.EndPointME;

			writer.Write(instance_cast.DefaultLocation.X); //Single
			writer.Write(instance_cast.DefaultLocation.Y); //Single
			writer.Write(instance_cast.DefaultLocation.Z); //Single
			writer.Write(instance_cast.DefaultScale.X); //Single
			writer.Write(instance_cast.DefaultScale.Y); //Single
			writer.Write(instance_cast.DefaultScale.Z); //Single
			writer.Write(instance_cast.DefaultRotation.X); //Single
			writer.Write(instance_cast.DefaultRotation.Y); //Single
			writer.Write(instance_cast.DefaultRotation.Z); //Single
			writer.Write(instance_cast.DefaultRotation.W); //Single

			writer.Write(instance_cast.Components != null);
			if (instance_cast.Components != null) 
			{
				writer.Write(instance_cast.Components.Count);
				foreach (var item in instance_cast.Components)
				{
					SerializeObjectField<Tomahawk.Runtime.Logic.XComponent>(writer, item);
				}
			}
			writer.Write(instance_cast.ID != null ? instance_cast.ID : ""); //String
			writer.Write((Int32)instance_cast.Layer); //enum // MapLayers
			writer.Write(instance_cast.MapOrientation); //Single
			writer.Write(instance_cast.MapSize); //Single
			writer.Write(instance_cast.MapPosition.x); //Single
			writer.Write(instance_cast.MapPosition.y); //Single
			writer.Write(instance_cast.InitialWayPoint != null ? instance_cast.InitialWayPoint : ""); //String
			writer.Write(instance_cast.Active); //Boolean
			writer.Write(instance_cast.FinishingTime); //Single
			writer.Write(instance_cast.ThreesholdDistance); //Single
			writer.Write(instance_cast.NextLevel != null ? instance_cast.NextLevel : ""); //String
			writer.Write((Int32)instance_cast.EndMovementDirection); //enum // AutoMovementDirections
			writer.Write(instance_cast.Anchor); //Int32
			
        }

        #endregion Serializing

        #region Deserializing

        public override void DeserializeInner(EndianBinaryReader reader, Object targetObj)
        {
            var instance_cast = targetObj as MelmeVan.Logic.Map.MapElements.EndPointME;

			instance_cast.DefaultLocation.X = reader.ReadSingle();  //Single
			instance_cast.DefaultLocation.Y = reader.ReadSingle();  //Single
			instance_cast.DefaultLocation.Z = reader.ReadSingle();  //Single
			instance_cast.DefaultScale.X = reader.ReadSingle();  //Single
			instance_cast.DefaultScale.Y = reader.ReadSingle();  //Single
			instance_cast.DefaultScale.Z = reader.ReadSingle();  //Single
			Microsoft.Xna.Framework.Quaternion defaultRotation = new Microsoft.Xna.Framework.Quaternion();
			defaultRotation.X = reader.ReadSingle();  //Single
			defaultRotation.Y = reader.ReadSingle();  //Single
			defaultRotation.Z = reader.ReadSingle();  //Single
			defaultRotation.W = reader.ReadSingle();  //Single
			instance_cast.DefaultRotation = defaultRotation;

			if (reader.ReadBoolean()) 
			{
				instance_cast.Components = new SerializableList<Tomahawk.Runtime.Logic.XComponent>();
				for (int i = reader.ReadInt32(); i > 0; i--)
				{
					Tomahawk.Runtime.Logic.XComponent item = DeserializeObjectField<Tomahawk.Runtime.Logic.XComponent>(reader);
					instance_cast.Components.Add(item);
				}
			} else {
                instance_cast.Components = null;
            }
			instance_cast.ID = reader.ReadString();  //String
			instance_cast.Layer = (MelmeVan.Logic.Map.MapElement.MapLayers)reader.ReadInt32();  // MapLayers 
			instance_cast.MapOrientation = reader.ReadSingle();  //Single
			instance_cast.MapSize = reader.ReadSingle();  //Single
			MelmeVan.Logic.Map.MapElement.PositionStruct mapPosition = new MelmeVan.Logic.Map.MapElement.PositionStruct();
			mapPosition.x = reader.ReadSingle();  //Single
			mapPosition.y = reader.ReadSingle();  //Single
			instance_cast.MapPosition = mapPosition;

			instance_cast.InitialWayPoint = reader.ReadString();  //String
			instance_cast.Active = reader.ReadBoolean();  //Boolean
			instance_cast.FinishingTime = reader.ReadSingle();  //Single
			instance_cast.ThreesholdDistance = reader.ReadSingle();  //Single
			instance_cast.NextLevel = reader.ReadString();  //String
			instance_cast.EndMovementDirection = (MelmeVan.Logic.Pawns.PlayerPawn.AutoMovementDirections)reader.ReadInt32();  // AutoMovementDirections 
			instance_cast.Anchor = reader.ReadInt32();  //Int32
			
        }

		#endregion Deserializing
    }
#endif

#if !PUBLISH_RELEASE
    public class MelmeVan_Logic_Map_MapElements_FrogME : BoostSerializer
    {
        #region Type info
        
        public override string TypeName
        {
            get
            {
                return "MelmeVan.Logic.Map.MapElements.FrogME";
            }
        }
        
        public override string ShortTypeName
        {
            get
            {
                return "FrogME";
            }
        }
        #endregion


        public override object CreateInstance()
        {
            return new MelmeVan.Logic.Map.MapElements.FrogME();
        }

        #region Serializing

        public override void Serialize(object obj2Serialize, EndianBinaryWriter writer)
        {
            SerializeInner(obj2Serialize, writer);
        }

        public override void SerializeInner(object obj2Serialize, EndianBinaryWriter writer)
        {
            var instance_cast = obj2Serialize as MelmeVan.Logic.Map.MapElements.FrogME;

			writer.Write(instance_cast.DefaultLocation.X); //Single
			writer.Write(instance_cast.DefaultLocation.Y); //Single
			writer.Write(instance_cast.DefaultLocation.Z); //Single
			writer.Write(instance_cast.DefaultScale.X); //Single
			writer.Write(instance_cast.DefaultScale.Y); //Single
			writer.Write(instance_cast.DefaultScale.Z); //Single
			writer.Write(instance_cast.DefaultRotation.X); //Single
			writer.Write(instance_cast.DefaultRotation.Y); //Single
			writer.Write(instance_cast.DefaultRotation.Z); //Single
			writer.Write(instance_cast.DefaultRotation.W); //Single

			writer.Write(instance_cast.Components != null);
			if (instance_cast.Components != null) 
			{
				writer.Write(instance_cast.Components.Count);
				foreach (var item in instance_cast.Components)
				{
					SerializeObjectField<Tomahawk.Runtime.Logic.XComponent>(writer, item);
				}
			}
			writer.Write(instance_cast.ID != null ? instance_cast.ID : ""); //String
			writer.Write((Int32)instance_cast.Layer); //enum // MapLayers
			writer.Write(instance_cast.MapOrientation); //Single
			writer.Write(instance_cast.MapSize); //Single
			writer.Write(instance_cast.MapPosition.x); //Single
			writer.Write(instance_cast.MapPosition.y); //Single
			writer.Write(instance_cast.InitialWayPoint != null ? instance_cast.InitialWayPoint : ""); //String
			writer.Write(instance_cast.Active); //Boolean
			
        }

        #endregion Serializing

        #region Deserializing

        public override void DeserializeInner(EndianBinaryReader reader, Object targetObj)
        {
            var instance_cast = targetObj as MelmeVan.Logic.Map.MapElements.FrogME;

			instance_cast.DefaultLocation.X = reader.ReadSingle();  //Single
			instance_cast.DefaultLocation.Y = reader.ReadSingle();  //Single
			instance_cast.DefaultLocation.Z = reader.ReadSingle();  //Single
			instance_cast.DefaultScale.X = reader.ReadSingle();  //Single
			instance_cast.DefaultScale.Y = reader.ReadSingle();  //Single
			instance_cast.DefaultScale.Z = reader.ReadSingle();  //Single
			Microsoft.Xna.Framework.Quaternion defaultRotation = new Microsoft.Xna.Framework.Quaternion();
			defaultRotation.X = reader.ReadSingle();  //Single
			defaultRotation.Y = reader.ReadSingle();  //Single
			defaultRotation.Z = reader.ReadSingle();  //Single
			defaultRotation.W = reader.ReadSingle();  //Single
			instance_cast.DefaultRotation = defaultRotation;

			if (reader.ReadBoolean()) 
			{
				instance_cast.Components = new SerializableList<Tomahawk.Runtime.Logic.XComponent>();
				for (int i = reader.ReadInt32(); i > 0; i--)
				{
					Tomahawk.Runtime.Logic.XComponent item = DeserializeObjectField<Tomahawk.Runtime.Logic.XComponent>(reader);
					instance_cast.Components.Add(item);
				}
			} else {
                instance_cast.Components = null;
            }
			instance_cast.ID = reader.ReadString();  //String
			instance_cast.Layer = (MelmeVan.Logic.Map.MapElement.MapLayers)reader.ReadInt32();  // MapLayers 
			instance_cast.MapOrientation = reader.ReadSingle();  //Single
			instance_cast.MapSize = reader.ReadSingle();  //Single
			MelmeVan.Logic.Map.MapElement.PositionStruct mapPosition = new MelmeVan.Logic.Map.MapElement.PositionStruct();
			mapPosition.x = reader.ReadSingle();  //Single
			mapPosition.y = reader.ReadSingle();  //Single
			instance_cast.MapPosition = mapPosition;

			instance_cast.InitialWayPoint = reader.ReadString();  //String
			instance_cast.Active = reader.ReadBoolean();  //Boolean
			
        }

		#endregion Deserializing
    }
#endif

#if !PUBLISH_RELEASE
    public class MelmeVan_Logic_Map_MapElements_HDeviceME : BoostSerializer
    {
        #region Type info
        
        public override string TypeName
        {
            get
            {
                return "MelmeVan.Logic.Map.MapElements.HDeviceME";
            }
        }
        
        public override string ShortTypeName
        {
            get
            {
                return "HDeviceME";
            }
        }
        #endregion


        public override object CreateInstance()
        {
            return new MelmeVan.Logic.Map.MapElements.HDeviceME();
        }

        #region Serializing

        public override void Serialize(object obj2Serialize, EndianBinaryWriter writer)
        {
            SerializeInner(obj2Serialize, writer);
        }

        public override void SerializeInner(object obj2Serialize, EndianBinaryWriter writer)
        {
            var instance_cast = obj2Serialize as MelmeVan.Logic.Map.MapElements.HDeviceME;

			writer.Write(instance_cast.DefaultLocation.X); //Single
			writer.Write(instance_cast.DefaultLocation.Y); //Single
			writer.Write(instance_cast.DefaultLocation.Z); //Single
			writer.Write(instance_cast.DefaultScale.X); //Single
			writer.Write(instance_cast.DefaultScale.Y); //Single
			writer.Write(instance_cast.DefaultScale.Z); //Single
			writer.Write(instance_cast.DefaultRotation.X); //Single
			writer.Write(instance_cast.DefaultRotation.Y); //Single
			writer.Write(instance_cast.DefaultRotation.Z); //Single
			writer.Write(instance_cast.DefaultRotation.W); //Single

			writer.Write(instance_cast.Components != null);
			if (instance_cast.Components != null) 
			{
				writer.Write(instance_cast.Components.Count);
				foreach (var item in instance_cast.Components)
				{
					SerializeObjectField<Tomahawk.Runtime.Logic.XComponent>(writer, item);
				}
			}
			writer.Write(instance_cast.ID != null ? instance_cast.ID : ""); //String
			writer.Write((Int32)instance_cast.Layer); //enum // MapLayers
			writer.Write(instance_cast.MapOrientation); //Single
			writer.Write(instance_cast.MapSize); //Single
			writer.Write(instance_cast.MapPosition.x); //Single
			writer.Write(instance_cast.MapPosition.y); //Single
			writer.Write(instance_cast.InitialWayPoint != null ? instance_cast.InitialWayPoint : ""); //String
			writer.Write(instance_cast.Active); //Boolean
			writer.Write(instance_cast.FrogID != null ? instance_cast.FrogID : ""); //String
			writer.Write(instance_cast.ThreesholdDistance); //Single
			
        }

        #endregion Serializing

        #region Deserializing

        public override void DeserializeInner(EndianBinaryReader reader, Object targetObj)
        {
            var instance_cast = targetObj as MelmeVan.Logic.Map.MapElements.HDeviceME;

			instance_cast.DefaultLocation.X = reader.ReadSingle();  //Single
			instance_cast.DefaultLocation.Y = reader.ReadSingle();  //Single
			instance_cast.DefaultLocation.Z = reader.ReadSingle();  //Single
			instance_cast.DefaultScale.X = reader.ReadSingle();  //Single
			instance_cast.DefaultScale.Y = reader.ReadSingle();  //Single
			instance_cast.DefaultScale.Z = reader.ReadSingle();  //Single
			Microsoft.Xna.Framework.Quaternion defaultRotation = new Microsoft.Xna.Framework.Quaternion();
			defaultRotation.X = reader.ReadSingle();  //Single
			defaultRotation.Y = reader.ReadSingle();  //Single
			defaultRotation.Z = reader.ReadSingle();  //Single
			defaultRotation.W = reader.ReadSingle();  //Single
			instance_cast.DefaultRotation = defaultRotation;

			if (reader.ReadBoolean()) 
			{
				instance_cast.Components = new SerializableList<Tomahawk.Runtime.Logic.XComponent>();
				for (int i = reader.ReadInt32(); i > 0; i--)
				{
					Tomahawk.Runtime.Logic.XComponent item = DeserializeObjectField<Tomahawk.Runtime.Logic.XComponent>(reader);
					instance_cast.Components.Add(item);
				}
			} else {
                instance_cast.Components = null;
            }
			instance_cast.ID = reader.ReadString();  //String
			instance_cast.Layer = (MelmeVan.Logic.Map.MapElement.MapLayers)reader.ReadInt32();  // MapLayers 
			instance_cast.MapOrientation = reader.ReadSingle();  //Single
			instance_cast.MapSize = reader.ReadSingle();  //Single
			MelmeVan.Logic.Map.MapElement.PositionStruct mapPosition = new MelmeVan.Logic.Map.MapElement.PositionStruct();
			mapPosition.x = reader.ReadSingle();  //Single
			mapPosition.y = reader.ReadSingle();  //Single
			instance_cast.MapPosition = mapPosition;

			instance_cast.InitialWayPoint = reader.ReadString();  //String
			instance_cast.Active = reader.ReadBoolean();  //Boolean
			instance_cast.FrogID = reader.ReadString();  //String
			instance_cast.ThreesholdDistance = reader.ReadSingle();  //Single
			
        }

		#endregion Deserializing
    }
#endif

#if !PUBLISH_RELEASE
    public class MelmeVan_Logic_Map_MapElements_KikarazuME : BoostSerializer
    {
        #region Type info
        
        public override string TypeName
        {
            get
            {
                return "MelmeVan.Logic.Map.MapElements.KikarazuME";
            }
        }
        
        public override string ShortTypeName
        {
            get
            {
                return "KikarazuME";
            }
        }
        #endregion


        public override object CreateInstance()
        {
            return new MelmeVan.Logic.Map.MapElements.KikarazuME();
        }

        #region Serializing

        public override void Serialize(object obj2Serialize, EndianBinaryWriter writer)
        {
            SerializeInner(obj2Serialize, writer);
        }

        public override void SerializeInner(object obj2Serialize, EndianBinaryWriter writer)
        {
            var instance_cast = obj2Serialize as MelmeVan.Logic.Map.MapElements.KikarazuME;

			writer.Write(instance_cast.DefaultLocation.X); //Single
			writer.Write(instance_cast.DefaultLocation.Y); //Single
			writer.Write(instance_cast.DefaultLocation.Z); //Single
			writer.Write(instance_cast.DefaultScale.X); //Single
			writer.Write(instance_cast.DefaultScale.Y); //Single
			writer.Write(instance_cast.DefaultScale.Z); //Single
			writer.Write(instance_cast.DefaultRotation.X); //Single
			writer.Write(instance_cast.DefaultRotation.Y); //Single
			writer.Write(instance_cast.DefaultRotation.Z); //Single
			writer.Write(instance_cast.DefaultRotation.W); //Single

			writer.Write(instance_cast.Components != null);
			if (instance_cast.Components != null) 
			{
				writer.Write(instance_cast.Components.Count);
				foreach (var item in instance_cast.Components)
				{
					SerializeObjectField<Tomahawk.Runtime.Logic.XComponent>(writer, item);
				}
			}
			writer.Write(instance_cast.ID != null ? instance_cast.ID : ""); //String
			writer.Write((Int32)instance_cast.Layer); //enum // MapLayers
			writer.Write(instance_cast.MapOrientation); //Single
			writer.Write(instance_cast.MapSize); //Single
			writer.Write(instance_cast.MapPosition.x); //Single
			writer.Write(instance_cast.MapPosition.y); //Single
			writer.Write(instance_cast.InitialWayPoint != null ? instance_cast.InitialWayPoint : ""); //String
			writer.Write(instance_cast.Active); //Boolean
			writer.Write(instance_cast.SpriteId != null ? instance_cast.SpriteId : ""); //String
			writer.Write(instance_cast.Animation != null ? instance_cast.Animation : ""); //String
			writer.Write(instance_cast.Effect != null ? instance_cast.Effect : ""); //String
			writer.Write(instance_cast.ThreesholdDistance); //Single
			writer.Write(instance_cast.LifeTime); //Single
			writer.Write(instance_cast.RunningSpeed); //Single
			
        }

        #endregion Serializing

        #region Deserializing

        public override void DeserializeInner(EndianBinaryReader reader, Object targetObj)
        {
            var instance_cast = targetObj as MelmeVan.Logic.Map.MapElements.KikarazuME;

			instance_cast.DefaultLocation.X = reader.ReadSingle();  //Single
			instance_cast.DefaultLocation.Y = reader.ReadSingle();  //Single
			instance_cast.DefaultLocation.Z = reader.ReadSingle();  //Single
			instance_cast.DefaultScale.X = reader.ReadSingle();  //Single
			instance_cast.DefaultScale.Y = reader.ReadSingle();  //Single
			instance_cast.DefaultScale.Z = reader.ReadSingle();  //Single
			Microsoft.Xna.Framework.Quaternion defaultRotation = new Microsoft.Xna.Framework.Quaternion();
			defaultRotation.X = reader.ReadSingle();  //Single
			defaultRotation.Y = reader.ReadSingle();  //Single
			defaultRotation.Z = reader.ReadSingle();  //Single
			defaultRotation.W = reader.ReadSingle();  //Single
			instance_cast.DefaultRotation = defaultRotation;

			if (reader.ReadBoolean()) 
			{
				instance_cast.Components = new SerializableList<Tomahawk.Runtime.Logic.XComponent>();
				for (int i = reader.ReadInt32(); i > 0; i--)
				{
					Tomahawk.Runtime.Logic.XComponent item = DeserializeObjectField<Tomahawk.Runtime.Logic.XComponent>(reader);
					instance_cast.Components.Add(item);
				}
			} else {
                instance_cast.Components = null;
            }
			instance_cast.ID = reader.ReadString();  //String
			instance_cast.Layer = (MelmeVan.Logic.Map.MapElement.MapLayers)reader.ReadInt32();  // MapLayers 
			instance_cast.MapOrientation = reader.ReadSingle();  //Single
			instance_cast.MapSize = reader.ReadSingle();  //Single
			MelmeVan.Logic.Map.MapElement.PositionStruct mapPosition = new MelmeVan.Logic.Map.MapElement.PositionStruct();
			mapPosition.x = reader.ReadSingle();  //Single
			mapPosition.y = reader.ReadSingle();  //Single
			instance_cast.MapPosition = mapPosition;

			instance_cast.InitialWayPoint = reader.ReadString();  //String
			instance_cast.Active = reader.ReadBoolean();  //Boolean
			instance_cast.SpriteId = reader.ReadString();  //String
			instance_cast.Animation = reader.ReadString();  //String
			instance_cast.Effect = reader.ReadString();  //String
			instance_cast.ThreesholdDistance = reader.ReadSingle();  //Single
			instance_cast.LifeTime = reader.ReadSingle();  //Single
			instance_cast.RunningSpeed = reader.ReadSingle();  //Single
			
        }

		#endregion Deserializing
    }
#endif

	#endregion Boost serializers
}
