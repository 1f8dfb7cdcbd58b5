/*
 * Map element read from XML with Next, Height and Speed values, drawn in the editor as a waypoint
 * icon. In editor mode OnInitialize builds a textured plane child from the "WayPoint" sprite of
 * the "Editor" catalog. OnPreBeginPlay then registers the plane's shader parameters, and OnUpdate
 * pushes the texture size and sprite UVs to them every frame. Outside editor mode debugPlane stays
 * null, and each method that uses it checks for that first. The export hooks detach the plane
 * before export and attach it again afterwards.
 */
using System.Collections.Generic;
using Tomahawk.Runtime.Logic;
using static Tomahawk.Runtime.Rendering.ShaderParameterUpdater;
using System.Xml.Serialization;
using Tomahawk.Runtime.Resources;
using MelmeVan.Logic.Sprite;
using Microsoft.Xna.Framework;

namespace MelmeVan.Logic.Map.MapElements
{
	public class WayPointME : MapElement
	{
 
		[XmlElement("Next")]
		public string Next;
		[XmlElement("Height")]
		public float Height;
		[XmlElement("Speed")]
		public float Speed;


		#region editor

		XMaterialPlaneComponent debugPlane;

		/// <summary>
		/// Left, top, right and bottom of the waypoint sprite in UV space, filled once from the
		/// catalog and used both by the shader and by GetAbsoluteDimensions.
		/// </summary>
		Vector4 spriteUvCoords = new Vector4();

		IntShaderParam dynParam_SizeX;
		IntShaderParam dynParam_SizeY;
		Vector4ShaderParam dynParam_SpriteUvs;

		/// <summary>
		/// Sent as both the X and Y texture size; it is a field rather than a constant because the
		/// shader setters take it by ref.
		/// </summary>
		int DEBUG_TEXTURE_SIZE = 128;

		protected override void OnInitialize()
		{
			base.OnInitialize();
			createDebugPresentation();
		}

		protected override void OnPreBeginPlay()
		{
			base.OnPreBeginPlay();

			// The parameters created here must exist before updateDynShaderParams runs, and
			// OnUpdate relies on them from then on.
			if (debugPlane != null)
			{
				createDynShaderParams(debugPlane);
				updateDynShaderParams();
			}
		}

		void createDebugPresentation()
		{
			if (IsEditorMode)
			{
				SpriteCatalog catalog = (parent as Map).GetSpriteCatalog("Editor");

				catalog.GetSprite("WayPoint").GetSpriteCoords(-1, out spriteUvCoords.X, out spriteUvCoords.Y, out spriteUvCoords.Z, out spriteUvCoords.W);

				debugPlane = XWorld.Instance.CreateObject(false, typeof(XMaterialPlaneComponent), this, "", "") as XMaterialPlaneComponent;

				debugPlane.Material.MaterialName = "Map_Material@MelmeVan.Content\\Materials\\Game";
				debugPlane.Material.DiffuseMapName = catalog.Texture;
				debugPlane.ResourcePool = Tomahawk.Runtime.Resources.ResourceManager.ResourcePool.UnLoad;
				debugPlane.Layer = getRenderLayerFromLayer(); 													

				debugPlane.Initialize();

				AddComponent(debugPlane);
				setDebugPlanePosition();

			}
		}

		void setDebugPlanePosition()
		{
			DEBUG_TEXTURE_SIZE = 128;
			float layerScale = GetScaleFromLayer(Layer);

			// The quad is four times the layer scale on X and Y, so a layer scale of 0.5 gives 2
			// by 2, and Z stays 0.
			debugPlane.SceneNode.Scale = new Vector3((layerScale) * 4, (layerScale) * 4, 0);
		}


		void createDynShaderParams(XMaterialPlaneComponent plane)
		{
			dynParam_SizeX = plane.QuadModel.DynamicShaderParameters.AddIntParam("TxSizeX");
			dynParam_SizeY = plane.QuadModel.DynamicShaderParameters.AddIntParam("TxSizeY");
			dynParam_SpriteUvs = plane.QuadModel.DynamicShaderParameters.AddVector4Param("SpriteUvs");
		}

		void updateDynShaderParams()
		{
			dynParam_SizeX.Set(ref DEBUG_TEXTURE_SIZE);
			dynParam_SizeY.Set(ref DEBUG_TEXTURE_SIZE);
			dynParam_SpriteUvs.Set(ref spriteUvCoords);
		}


		#endregion

		#region active

		/// <summary>
		/// With a plane present, both its visibility and per-frame updates follow the active flag.
		/// </summary>
		public override void SetActive(bool isAcive)
		{
			base.SetActive(isAcive);
			if (debugPlane != null)
			{
				debugPlane.SetVisible(isAcive, true);
				UpdateRequired = isAcive;
			}
		}

		#endregion

		#region destroy

		/// <summary>
		/// The plane is removed from the components before it is destroyed, and the reference is
		/// cleared so later null checks skip it.
		/// </summary>
		public override void OnBeforeDestroy()
		{
			base.OnBeforeDestroy();

			if (debugPlane != null)
			{
				Components.Remove(debugPlane);
				debugPlane.Destroy();
				debugPlane = null;
			}
		}

		#endregion

		#region update

		protected override void OnUpdate(float elapsedTime)
		{
			base.OnUpdate(elapsedTime);


			if (debugPlane != null)
			{
				updateDynShaderParams();
			}
		}

		public override Microsoft.Xna.Framework.Vector2 GetAbsoluteDimensions()
		{
			// Example: UVs running from 0.25 to 0.5 across give 0.25 × 128 = 32 units wide before
			// layer scale and MapSize; outside editor mode the UVs stay zero, so the size is zero.
			Vector2 spriteDim = new Vector2((spriteUvCoords.Z - spriteUvCoords.X) * DEBUG_TEXTURE_SIZE, (spriteUvCoords.W - spriteUvCoords.Y) * DEBUG_TEXTURE_SIZE);

			return GetScaleFromLayer(Layer) * MapSize * spriteDim * 1;
		}

		public override void EditorUpdatePositioning()
		{
			base.EditorUpdatePositioning();
		}

		/// <summary>
		/// The plane is only removed, not destroyed, so EditorDoneExport can add the same instance
		/// back.
		/// </summary>
		public override void EditorPrepareToExport()
		{
			base.EditorPrepareToExport();
			if (debugPlane != null)
			{
				Components.Remove(debugPlane);
			}
		}
		public override void EditorDoneExport()
		{
			base.EditorDoneExport();
			if (debugPlane != null)
			{
				Components.Add(debugPlane);
			}
		}
		#endregion

	}
}
