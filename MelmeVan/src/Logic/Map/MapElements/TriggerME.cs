using System.Collections.Generic;
using System.Xml.Serialization;
using Microsoft.Xna.Framework;
using Tomahawk.Runtime.Logic;
using static Tomahawk.Runtime.Rendering.ShaderParameterUpdater;
using Tomahawk.Serialization;
using MelmeVan.Logic.Sprite;
using MelmeVan.Logic.Scripts;
using MelmeVan.Logic.Pawns;
using Tomahawk.Runtime;
#if WINDOWS

#else
using Tomahawk.Runtime.Rendering;
using Tomahawk.Runtime.Rendering.Objects;
using Microsoft.Xna.Framework.Graphics;
#endif

namespace MelmeVan.Logic.Map.MapElements
{
    public class TriggerME : MapElement
    {
        protected enum TriggerState
        {
            Waiting,
            Executing,
            Finished,
            Disabled,
        }

        [XmlElement("ScriptPath")]
        public string ScriptPath;

        [XmlElement("ScriptID")]
        public string ScriptID;

        [XmlElement("RepeatTimes")]
        public int RepeatTimes;

        [XmlElement("XDistance")]
        public float XDistance;

        [XmlElement("YDistance")]
        public float YDistance;

        [XmlElement("Enabled")]
        public bool Enabled;

        private int repeatNumber;
        private Script script;
        private TriggerState currentState;

        private XMaterialPlaneComponent debugPlane;

        private float width;
        private float height;

        private Vector4 spriteUvCoords = new Vector4();

        private bool isEnabled = true;
        private bool shouldReenable;

        private IntShaderParam dynParam_SizeX;
        private IntShaderParam dynParam_SizeY;
        private Vector4ShaderParam dynParam_SpriteUvs;


        protected override void OnInitialize()
        {
            base.OnInitialize();
            this.UpdateRequired = true;

            if (IsEditorMode)
            {
                createDebugPresentation();
                ChangeState(TriggerState.Finished);
            }
            else
            {
                if (ScriptID == null || ScriptID == "")
                {
                    script = (Script)XWorld.Instance.CreateObject(typeof(Script), this, "", ScriptPath);
                }
                else
                {
                    script = ((Map)Parent).GetScript(ScriptID);
                }
                repeatNumber = 0;
                script.Initialize();

                if (Enabled)
                {
                    isEnabled = true;
                    ChangeState(TriggerState.Waiting);
                }
                else
                {
                    isEnabled = false;
                    ChangeState(TriggerState.Disabled);
                }
            }
        }


        protected override void OnPreBeginPlay()
        {
            base.OnPreBeginPlay();
            if (debugPlane != null)
            {
                createDynShaderParams(debugPlane);
                updateDynShaderParams();
            }
        }





        public override Vector2 GetAbsoluteDimensions()
        {
            Vector2 triggerDimensions = new Vector2(
                (spriteUvCoords.Z - spriteUvCoords.X) * XDistance,
                (spriteUvCoords.W - spriteUvCoords.Y) * YDistance);

            return this.GetScaleFromLayer(this.Layer) * this.MapSize * triggerDimensions;
        }


        protected override void OnUpdate(float elapsedTime)
        {
            base.OnUpdate(elapsedTime);

            switch (currentState)
            {
                case TriggerState.Waiting:
                    updateWatitingState(elapsedTime);
                    break;
                case TriggerState.Executing:
                    updateExecutingState(elapsedTime);
                    break;
                case TriggerState.Finished:
                    updateFinishedState(elapsedTime);
                    break;
            }

            if (debugPlane != null)
            {
                updateDynShaderParams();
            }
        }


        protected void ChangeState(TriggerState newState)
        {
            currentState = newState;
            if (Active)
            {
                switch (currentState)
                {
                    case TriggerState.Waiting:
                        initializeWaitingState();
                        break;
                    case TriggerState.Executing:
                        initializeExecutingState();
                        break;
                    case TriggerState.Finished:
                        initializeFinishedState();
                        break;
                }
            }
        }



        private void initializeWaitingState()
        {
            script.Stop();
            repeatNumber = 0;
            shouldReenable = false;
        }

        private void initializeExecutingState()
        {
            script.Play();
        }

        private void initializeFinishedState()
        {
        }


        private void updateWatitingState(float elapsedTime)
        {
            if (isEnabled)
            {
                PlayerController pController = XWorld.Instance.GetControllers()[0] as PlayerController;
                if (pController.IsAlive)
                {
                    PlayerPawn pPawn = pController.ControlledPawn as PlayerPawn;
                    if (pPawn.MapPosition.x > this.MapPosition.x - XDistance / 2
                        && pPawn.MapPosition.x < this.MapPosition.x + XDistance / 2
                        && pPawn.MapPosition.y < this.MapPosition.y + YDistance / 2
                        && pPawn.MapPosition.y > this.MapPosition.y - YDistance / 2)
                    {
                        ChangeState(TriggerState.Executing);
                    }
                }
            }
        }


        private void updateExecutingState(float elpasedTime)
        {
            if (!script.IsPlaying)
            {
                repeatNumber++;
                if (RepeatTimes == 0 || repeatNumber < RepeatTimes)
                {
                    script.Reboot();
                    script.Play();
                }
                else
                {
                    if (isEnabled && this.shouldReenable)
                    {
                        ChangeState(TriggerState.Waiting);
                    }
                    else
                    {
                        ChangeState(TriggerState.Finished);
                    }
                }
            }
        }


        private void updateFinishedState(float elapsedTime)
        {
        }

        public override void SetActive(bool isActive)
        {
            base.SetActive(isActive);
            this.UpdateRequired = isActive;
        }

        public void SetEnabled(bool isEnabled)
        {
            this.isEnabled = isEnabled;
            if (this.isEnabled)
            {
                if (this.currentState == TriggerState.Executing)
                {
                    this.shouldReenable = true;
                }
                else
                {
                    ChangeState(TriggerState.Waiting);
                }
            }
            else
            {
                ChangeState(TriggerState.Waiting);
            }
        }






        //### Editor stuff #####################################################################################



        private void createDebugPresentation()
        {
            SpriteCatalog catalog = (parent as Map).GetSpriteCatalog("Editor");

            catalog.GetSprite("Trigger").GetSpriteCoords(-1,
                out spriteUvCoords.X, out spriteUvCoords.Y, out spriteUvCoords.Z, out spriteUvCoords.W);



            debugPlane = (XMaterialPlaneComponent)XWorld.Instance.CreateObject(false, typeof(XMaterialPlaneComponent), this, "", "");
            debugPlane.Material.MaterialName = @"Map_Material@MelmeVan.Content\Materials\Game";
            debugPlane.Material.DiffuseMapName = catalog.Texture;

            debugPlane.ResourcePool = Tomahawk.Runtime.Resources.ResourceManager.ResourcePool.Game;
            debugPlane.Layer = Tomahawk.Runtime.Rendering.RenderManager.Layers.Shadows;
            debugPlane.Initialize();
            AddComponent(debugPlane);

            setDebugPlanePosition();
        }

        private void setDebugPlanePosition()
        {
            float layerScale = this.GetScaleFromLayer(this.Layer);

            debugPlane.SceneNode.Scale = new Vector3(XDistance * layerScale * layerScale, YDistance * layerScale * layerScale, 1);
        }

        public override void EditorUpdatePositioning()
        {
            base.EditorUpdatePositioning();
            setDebugPlanePosition();
        }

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

        private void createDynShaderParams(XMaterialPlaneComponent plane)
        {
            dynParam_SizeX = plane.QuadModel.DynamicShaderParameters.AddIntParam("TxSizeX");
            dynParam_SizeY = plane.QuadModel.DynamicShaderParameters.AddIntParam("TxSizeY");
            dynParam_SpriteUvs = plane.QuadModel.DynamicShaderParameters.AddVector4Param("SpriteUvs");
        }


        private void updateDynShaderParams()
        {
            int testSize = 128;
            dynParam_SizeX.Set(ref testSize);
            dynParam_SizeY.Set(ref testSize);
            dynParam_SpriteUvs.Set(ref spriteUvCoords);
        }
    }
}
