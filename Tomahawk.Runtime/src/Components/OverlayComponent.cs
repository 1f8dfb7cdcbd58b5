/*
 * Base for debug overlays drawn as XNA game components, with its own ContentManager, SpriteBatch,
 * debug font and BasicEffect. Update and Draw are sealed, so subclasses fill in OnUpdate, OnDraw3D
 * and OnDraw2D. Draw runs OnDraw3D first, then OnDraw2D inside one SpriteBatch Begin/End, then
 * restores render states. DrawString places shadowed text relative to the base position, and
 * DrawGrid draws a world-space grid seen through Engine's active camera.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;

namespace Tomahawk.Runtime.Components
{
	public abstract class OverlayComponent : DrawableGameComponent
	{
		private ContentManager		content;
		private	SpriteBatch			spriteBatch;
		private	SpriteFont			spriteFont;
		private	BasicEffect			basicEffect;

		protected OverlayComponent(Vector2 basePos, Game game)
			: base(game)
		{
			this.basePos = basePos;

			// Content loaded here is released by UnloadContent, separately from the game's own
			// content manager.
			this.content = new ContentManager(Game.Services);
		}

		protected override void LoadContent()
		{
			spriteBatch = new SpriteBatch(GraphicsDevice);
			spriteFont = content.Load<SpriteFont>(@"Tomahawk.Content\Debug\DebugWriter");
			basicEffect = new BasicEffect(GraphicsDevice);
		}

		protected override void UnloadContent()
		{
			// Unload content manager resources.
			content.Unload();
		}

		public sealed override void Update(GameTime gameTime)
		{
			OnUpdate(gameTime);
		}

		public void DrawGrid(Matrix worldMatrix, float size, int divisions)
		{
			// For divisions = 2: nbVertices = 5 and the array holds 12 vertices. Each loop below
			// writes 3 lines (divisions + 1), spaced size units apart across the 2 * size square.
			int nbVertices = 2 * divisions + 1;

			VertexPositionColor[] lines = new VertexPositionColor[2 * (nbVertices + 1)];
			Vector3 start = size * (Vector3.Left + Vector3.Forward);
			Vector3 end = size * (Vector3.Left + Vector3.Backward);
			Vector3 offset = size * 2 * Vector3.Right / divisions;

			int i;
			// i takes 0, 2, 4 and so on up to nbVertices - 1, stepping start and end along X so
			// each pair is one line parallel to Z.
			for (i = 0; i < nbVertices; i += 2)
			{
				lines[i] = new VertexPositionColor(Vector3.Transform(start, worldMatrix), Color.LightGray);
				lines[i + 1] = new VertexPositionColor(Vector3.Transform(end, worldMatrix), Color.LightGray);
				start += offset;
				end += offset;
			}

			start = size * (Vector3.Left + Vector3.Forward);
			end = size * (Vector3.Right + Vector3.Forward);
			// This second set runs parallel to X and steps along Z.
			offset = size * 2 * Vector3.Backward / divisions;

			// The second axis begins one slot past nbVertices, so it fills the second half of the
			// array.
			for (i = nbVertices + 1; i <= 2 * nbVertices; i += 2)
			{
				lines[i] = new VertexPositionColor(Vector3.Transform(start, worldMatrix), Color.LightGray);
				lines[i + 1] = new VertexPositionColor(Vector3.Transform(end, worldMatrix), Color.LightGray);
				start += offset;
				end += offset;
			}

			VertexPositionColor[] origin = new VertexPositionColor[4];

			// Red axis along X and blue along Z, each spanning -size to size through the local
			// origin.
			origin[0] = new VertexPositionColor(Vector3.Transform(size * Vector3.Left, worldMatrix), Color.Red);
			origin[1] = new VertexPositionColor(Vector3.Transform(size * Vector3.Right, worldMatrix), Color.Red);
			origin[2] = new VertexPositionColor(Vector3.Transform(size * Vector3.Forward, worldMatrix), Color.Blue);
			origin[3] = new VertexPositionColor(Vector3.Transform(size * Vector3.Backward, worldMatrix), Color.Blue);

			// The vertices are already transformed by worldMatrix.
			basicEffect.World = Matrix.Identity;
			basicEffect.View = Engine.Instance.CameraManager.ActiveCamera.ViewMatrix;
			basicEffect.Projection = Engine.Instance.CameraManager.ActiveCamera.ProjectionMatrix;
			basicEffect.VertexColorEnabled = true;

			foreach (EffectPass pass in basicEffect.CurrentTechnique.Passes)
			{
				pass.Apply();
				// Primitive count is a line count, so nbVertices + 1 lines need 2 * (nbVertices + 1)
				// vertices.
				GraphicsDevice.DrawUserPrimitives(
					PrimitiveType.LineList,
					lines,
					0,
					nbVertices + 1);

				GraphicsDevice.DrawUserPrimitives(                              
					PrimitiveType.LineList,
					origin,
					0,
					2);
			}
		}

		private Vector2 basePos = Vector2.Zero;
		private Vector2 cursor = Vector2.Zero;
		/// <summary>
		/// X and Y are offsets from basePos; the shadow is the same text drawn in black one pixel
		/// down and right.
		/// </summary>
		protected void DrawString(float X, float Y, string text, ref Color color)
		{
			cursor.X = basePos.X + X;
			cursor.Y = basePos.Y + Y;

			// Draw shadow first.
			spriteBatch.DrawString(spriteFont, text, cursor + Vector2.One, Color.Black);
			spriteBatch.DrawString(spriteFont, text, cursor, color);
		}

		public sealed override void Draw(GameTime gameTime)
		{
			cursor.X = 32;
			cursor.Y = 22;

			OnDraw3D(gameTime);

			// Deferred mode draws in call order, so each shadow lands beneath its text.
			spriteBatch.Begin(SpriteSortMode.Deferred, BlendState.NonPremultiplied);

			OnDraw2D(gameTime);

			spriteBatch.End();

			// SpriteBatch changes device states, so depth testing and opaque blending are reset
			// here for whatever draws next in 3D.
			GraphicsDevice.DepthStencilState = DepthStencilState.Default;
			GraphicsDevice.BlendState = BlendState.Opaque;
		}

		protected abstract void OnUpdate(GameTime gameTime);
		protected abstract void OnDraw2D(GameTime gameTime);
		protected abstract void OnDraw3D(GameTime gameTime);
	}
}
