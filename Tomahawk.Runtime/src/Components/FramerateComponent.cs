/*
 * Debug overlay that measures and prints update and draw rates. Register creates the single
 * instance when the parameters enable it and adds it to the game's components. OnUpdate counts
 * updates and OnDraw2D counts frames. Each time a second of elapsed time accumulates, the counters
 * are copied into the displayed rates and cleared. Meanwhile, per-tick rates feed minimum and
 * maximum values that refresh at least once per second.
 */
using System;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;
using Tomahawk.Runtime.Components;

namespace Tomahawk.Runtime.Components
{
	public class FramerateComponent : OverlayComponent
	{
		/// <summary>
		/// Stays null when Register was never called with enabled parameters.
		/// </summary>
		private static FramerateComponent	instance;

		private int			gameUpdateRate;
		private int			gameUpdateCounter;

		private int			gameFrameRate;
		private int			gameFrameCounter;

		private int			realUpdateRate;
		private int			realUpdateCounter;

		private int			realFrameRate;
		private int			realFrameCounter;

		private int			minFps;
		private int			maxFps;

		private int			minUps;
		private int			maxUps;

		public static void Register(Game game, ref FramerateParameters parameters)
		{
			if (parameters.enabled)
			{
				Vector2 basePos = Vector2.Zero;
				basePos.X = parameters.X;
				basePos.Y = parameters.Y;

				instance = new FramerateComponent(basePos, game);

				game.Components.Add(instance);
			}
		}

		public static FramerateComponent Instance
		{
			get { return instance; }
		}

		private TimeSpan elapsedGameTime = TimeSpan.Zero;
		private TimeSpan elapsedRealTime = TimeSpan.Zero;
		private TimeSpan minFpsTimeStamp = TimeSpan.Zero;
		private TimeSpan maxFpsTimeStamp = TimeSpan.Zero;
		private TimeSpan minUpsTimeStamp = TimeSpan.Zero;
		private TimeSpan maxUpsTimeStamp = TimeSpan.Zero;

		protected FramerateComponent(Vector2 basePos, Game game)
			: base(basePos, game)
		{
		}

		protected override void OnUpdate(GameTime gameTime)
		{
			// Count the number of updates and frames per second.
			gameUpdateCounter++;
			realUpdateCounter++;

			elapsedGameTime += gameTime.ElapsedGameTime;
			// Both accumulators add ElapsedGameTime, so the game and real pairs roll over on the
			// same tick.
			elapsedRealTime += gameTime.ElapsedGameTime;

			if (elapsedGameTime > TimeSpan.FromSeconds(1))
			{
				// Subtracting one second keeps the remainder, so 1.05 s of accumulated time leaves
				// 0.05 s toward the next window instead of dropping it.
				elapsedGameTime -= TimeSpan.FromSeconds(1);

				gameFrameRate = gameFrameCounter;
				gameFrameCounter = 0;

				gameUpdateRate = gameUpdateCounter;
				gameUpdateCounter = 0;
			}

			if (elapsedRealTime > TimeSpan.FromSeconds(1))
			{
				elapsedRealTime -= TimeSpan.FromSeconds(1);

				realFrameRate = realFrameCounter;
				realFrameCounter = 0;

				realUpdateRate = realUpdateCounter;
				realUpdateCounter = 0;
			}

			if (gameTime.ElapsedGameTime > TimeSpan.FromSeconds(0))
			{
				// The zero guard avoids dividing by zero, and the cast truncates: a 16.67 ms step
				// gives 1 / 0.01667 = 59.99, shown as 59.
				int currentUps = (int) (1.0 / gameTime.ElapsedGameTime.TotalSeconds);

				// A minimum older than one second is replaced even by a higher value, so old dips
				// drop out. Both values start at zero, so the minimum stays 0 until TotalGameTime
				// passes one second, while the maximum takes the first sample.
				if (gameTime.TotalGameTime - minUpsTimeStamp > TimeSpan.FromSeconds(1) || minUps > currentUps)
				{
					minUps = currentUps;
					minUpsTimeStamp = gameTime.TotalGameTime;
				}

				if (gameTime.TotalGameTime - maxUpsTimeStamp > TimeSpan.FromSeconds(1) || maxUps < currentUps)
				{
					maxUps = currentUps;
					maxUpsTimeStamp = gameTime.TotalGameTime;
				}
			}
		}

		protected override void OnDraw2D(GameTime gameTime)
		{
			// Count the number of updates and frames per second.
			gameFrameCounter++;
			realFrameCounter++;

			int currentFps;
			if (gameTime.ElapsedGameTime > TimeSpan.FromSeconds(0))
			{
				currentFps = (int) (1.0 / gameTime.ElapsedGameTime.TotalSeconds);

				if (gameTime.TotalGameTime - minFpsTimeStamp > TimeSpan.FromSeconds(1) || minFps > currentFps)
				{
					minFps = currentFps;
					minFpsTimeStamp = gameTime.TotalGameTime;
				}

				if (gameTime.TotalGameTime - maxFpsTimeStamp > TimeSpan.FromSeconds(1) || maxFps < currentFps)
				{
					maxFps = currentFps;
					maxFpsTimeStamp = gameTime.TotalGameTime;
				}
			}

			String time =			String.Format("Time: {0} ({1})", gameTime.TotalGameTime, gameTime.TotalGameTime);
			String fpsDrawn =		String.Format("FPS: {0} ({1}) [{2} - {3}]", gameFrameRate, realFrameRate, minFps, maxFps);
			String framesProcessed =String.Format("UPS: {0} ({1}) [{2} - {3}]", gameUpdateRate, realUpdateRate, minUps, maxUps);

			Color timeColor = gameTime.IsRunningSlowly ? Color.Red : Color.White;
			DrawString(0.0f, 0.0f, time, ref timeColor);

			// Rates under 25 per second are drawn red; the three rows sit 10 units apart below
			// basePos.
			Color fpsColor = gameFrameRate < 25 ? Color.Red : Color.White;
			DrawString(0.0f, 10.0f, fpsDrawn, ref fpsColor);

			Color upsColor = gameUpdateRate < 25 ? Color.Red : Color.White;
			DrawString(0.0f, 20.0f, framesProcessed, ref upsColor);
		}

		protected override void OnDraw3D(GameTime gameTime)
		{
		}
	}
}
