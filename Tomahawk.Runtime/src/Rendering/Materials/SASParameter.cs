using System;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

namespace Tomahawk.Runtime.Rendering.Materials
{
    /// <summary>
    /// Wraps one effect parameter. A parameter whose semantic names a value of the render
    /// environment (VIEW, WORLDVIEWPROJECTION, DIFFUSEMAP, ...) is refreshed from it by Update, once
    /// per frame or once per object; any other parameter keeps what the setters give it.
    /// </summary>
    public class SASParameter
    {
        #region Enumerations
        public enum UpdateType
        {
            None,
            UpdatePerFrame,
            UpdatePerObject
        }

        /// <summary>
        /// The semantics Update understands, matched by name ignoring case. The values before World
        /// change once per frame, World and the ones after it once per object.
        /// </summary>
        protected enum Semantic
        {
            None,
            View,
            Projection,
            Time,
            ElapsedTime,
            Ambient,
            World,
            WorldViewProjection,
            DiffuseMap,
            NormalMap,
            SpecularMap,
            EnvironmentMap,
            LightMap
        }
        #endregion

        #region Fields
        protected EffectParameter parameter;
        protected Semantic semantic = Semantic.None;
        private UpdateType updateMode = UpdateType.None;
        #endregion

        public SASParameter(EffectParameter parameter)
        {
            this.parameter = parameter;
            if (Enum.TryParse<Semantic>(parameter.Semantic, true, out semantic) && semantic != Semantic.None)
            {
                updateMode = semantic < Semantic.World ? UpdateType.UpdatePerFrame : UpdateType.UpdatePerObject;
            }
        }

        #region Properties
        public string Name
        {
            get { return parameter.Name; }
        }

        public UpdateType UpdateMode
        {
            get { return updateMode; }
        }
        #endregion

        #region Methods
        /// <summary>
        /// Copies the environment value named by the semantic into the parameter.
        /// </summary>
        public virtual void Update(SASRenderEnvironment environment)
        {
            switch (semantic)
            {
                case Semantic.View: parameter.SetValue(environment.view); break;
                case Semantic.Projection: parameter.SetValue(environment.projection); break;
                case Semantic.Time: parameter.SetValue(environment.time); break;
                case Semantic.ElapsedTime: parameter.SetValue(environment.elapsedTime); break;
                case Semantic.Ambient: parameter.SetValue(environment.light0.ambient); break;
                case Semantic.World: parameter.SetValue(environment.world); break;
                case Semantic.WorldViewProjection: parameter.SetValue(environment.WorldViewProjection); break;
                case Semantic.DiffuseMap: parameter.SetValue(environment.DiffuseMap); break;
                case Semantic.NormalMap: parameter.SetValue(environment.NormalMap); break;
                case Semantic.SpecularMap: parameter.SetValue(environment.SpecularMap); break;
                case Semantic.EnvironmentMap: parameter.SetValue(environment.EnvironmentMap); break;
                case Semantic.LightMap: parameter.SetValue(environment.LightMap); break;
            }
        }

        public void SetFloatValue(ref float value)
        {
            parameter.SetValue(value);
        }

        /// <summary>
        /// Also fills a float parameter, which is what an int becomes in a GLSL effect.
        /// </summary>
        public void SetIntValue(ref int value)
        {
            parameter.SetValue(value);
        }

        /// <summary>
        /// Writes as many components as the parameter has (1 to 4), so a float2 parameter takes X
        /// and Y of the vector.
        /// </summary>
        public void SetVectorValue(ref Vector4 value)
        {
            switch (parameter.ColumnCount)
            {
                case 1: parameter.SetValue(value.X); break;
                case 2: parameter.SetValue(new Vector2(value.X, value.Y)); break;
                case 3: parameter.SetValue(new Vector3(value.X, value.Y, value.Z)); break;
                default: parameter.SetValue(value); break;
            }
        }

        public void SetVector4Value(ref Vector4 value)
        {
            parameter.SetValue(value);
        }

        public void SetVector3Value(ref Vector3 value)
        {
            parameter.SetValue(value);
        }

        public void SetMatrixValue(ref Matrix value)
        {
            parameter.SetValue(value);
        }

        public void SetMatrixArrayValue(ref Matrix[] value)
        {
            parameter.SetValue(value);
        }

        public void SetTextureValue(ref Texture value)
        {
            parameter.SetValue(value);
        }
        #endregion
    }
}
