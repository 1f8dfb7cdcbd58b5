/*
 * Keeps a list of named, typed shader parameters whose values can change at any time and be pushed
 * to a material in one call. Callers register a parameter with an Add method, keep the returned
 * handle, and update it through Set. Apply then walks the list in registration order and writes
 * each stored value to the material's effect. Each handle resolves its effect parameter by name on
 * its first Apply and keeps that reference afterwards.
 */
using System.Collections.Generic;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Tomahawk.Runtime.Rendering.Materials;

namespace Tomahawk.Runtime.Rendering
{
	public class ShaderParameterUpdater
	{
		public abstract class DynamicShaderParam
		{
			public string ParamId;

			/// <summary>
			/// Null until the first Apply. Afterwards it is reused even when Apply receives a
			/// different material, so the handle stays tied to the first material's effect
			/// parameter.
			/// </summary>
			protected SASParameter materialParam = null;

			public abstract void Apply(SASMaterial material);
		}

		public class IntShaderParam : DynamicShaderParam
		{
			int value;

			public override void Apply(SASMaterial material)
			{
				// Looked up by ParamId only once; later Apply calls skip the name lookup.
				if (materialParam == null)
					materialParam = material.Effect.Parameters[this.ParamId];

				materialParam.SetIntValue(ref value);
			}

			public void Set(ref int newValue)
			{
				value = newValue;
			}
		}

		public class Vector4ShaderParam : DynamicShaderParam
		{
			Vector4 value;

			public override void Apply(SASMaterial material)
			{
				if (materialParam == null)
					materialParam = material.Effect.Parameters[this.ParamId];

				materialParam.SetVector4Value(ref value);
			}

			public void Set(ref Vector4 newValue)
			{
				// Copies the components into the stored value, so later changes to the caller's
				// vector do not affect what Apply sends.
				value.X = newValue.X;
				value.Y = newValue.Y;
				value.Z = newValue.Z;
				value.W = newValue.W;
			}
		}

		public class Vector3ShaderParam : DynamicShaderParam
		{
			Vector3 value;

			public override void Apply(SASMaterial material)
			{
				if (materialParam == null)
					materialParam = material.Effect.Parameters[this.ParamId];

				materialParam.SetVector3Value(ref value);
			}

			public void Set(ref Vector3 newValue)
			{
				value.X = newValue.X;
				value.Y = newValue.Y;
				value.Z = newValue.Z;
			}
		}

		public class FloatShaderParam : DynamicShaderParam
		{
			float value;

			public override void Apply(SASMaterial material)
			{
				if (materialParam == null)
					materialParam = material.Effect.Parameters[this.ParamId];

				materialParam.SetFloatValue(ref value);
			}

			public void Set(ref float newValue)
			{
				value = newValue;
			}
		}

		public class MatrixShaderParam : DynamicShaderParam
		{
			Matrix value;

			public override void Apply(SASMaterial material)
			{
				if (materialParam == null)
					materialParam = material.Effect.Parameters[this.ParamId];

				materialParam.SetMatrixValue(ref value);
			}

			public void Set(ref Matrix newValue)
			{
				// Copies all sixteen elements, so the stored matrix is independent of the caller's
				// variable.
				value.M11 = newValue.M11;
				value.M12 = newValue.M12;
				value.M13 = newValue.M13;
				value.M14 = newValue.M14;
				value.M21 = newValue.M21;
				value.M22 = newValue.M22;
				value.M23 = newValue.M23;
				value.M24 = newValue.M24;
				value.M31 = newValue.M31;
				value.M32 = newValue.M32;
				value.M33 = newValue.M33;
				value.M34 = newValue.M34;
				value.M41 = newValue.M41;
				value.M42 = newValue.M42;
				value.M43 = newValue.M43;
				value.M44 = newValue.M44;
			}
		}

		public class MatrixArrayShaderParam : DynamicShaderParam
		{
			Matrix[] value;

			public override void Apply(SASMaterial material)
			{
				if (materialParam == null)
					materialParam = material.Effect.Parameters[this.ParamId];

				materialParam.SetMatrixArrayValue(ref value);
			}

			public void Set(ref Matrix[] newValue)
			{
				// Stores the array reference, not a copy, so changes made to its elements after
				// Set are what the next Apply sends.
				value = newValue;
			}
		}

		public class TextureShaderParam : DynamicShaderParam
		{
			Texture value;

			public override void Apply(SASMaterial material)
			{
				if (materialParam == null)
					materialParam = material.Effect.Parameters[this.ParamId];

				materialParam.SetTextureValue(ref value);
			}

			public void Set(ref Texture newValue)
			{
				value = newValue;
			}
		}

		/// <summary>
		/// Registration order is the order in which Apply writes parameters. Nothing rejects a
		/// repeated id; both entries are written, the later one last.
		/// </summary>
		private List<DynamicShaderParam> shaderParams = null;

		public ShaderParameterUpdater()
		{
			shaderParams = new List<DynamicShaderParam>();
		}

		/// <summary>
		/// Each Add creates a fresh handle bound only to its id. Its value stays at the type's
		/// default until Set is called, so an Apply before Set writes 0 for an int.
		/// </summary>
		public IntShaderParam AddIntParam(string paramId)
		{
			IntShaderParam param = new IntShaderParam();
			param.ParamId = paramId;
			shaderParams.Add(param);
			return param;
		}

		public Vector4ShaderParam AddVector4Param(string paramId)
		{
			Vector4ShaderParam param = new Vector4ShaderParam();
			param.ParamId = paramId;
			shaderParams.Add(param);
			return param;
		}

		public MatrixShaderParam AddMatrixParam(string paramId)
		{
			MatrixShaderParam param = new MatrixShaderParam();
			param.ParamId = paramId;
			shaderParams.Add(param);
			return param;
		}

		public MatrixArrayShaderParam AddMatrixArrayParam(string paramId)
		{
			MatrixArrayShaderParam param = new MatrixArrayShaderParam();
			param.ParamId = paramId;
			shaderParams.Add(param);
			return param;
		}

		public TextureShaderParam AddTextureParam(string paramId)
		{
			TextureShaderParam param = new TextureShaderParam();
			param.ParamId = paramId;
			shaderParams.Add(param);
			return param;
		}

		public void Apply(SASMaterial material)
		{
			for (int i = 0; i < shaderParams.Count; i++)
			{
				shaderParams[i].Apply(material);
			}
		}
	}
}
