#region Using directives
using System;

using Microsoft.Xna.Framework;

using FarseerGames.FarseerPhysics;
#endregion

namespace Tomahawk.Runtime.Physics2D
{
	/// <summary>
	/// Owns the 2D physics simulator and steps it once per frame. There is no gravity: the game
	/// moves its bodies itself and the simulator resolves their collisions.
	/// </summary>
	public class Physics2DManager : IDisposable
	{
		public delegate void Physics2DNotification();

		/// <summary>
		/// Raised after every step, once the collision callbacks of that step have run.
		/// </summary>
		public event Physics2DNotification OnAfterUpdate;

		PhysicsSimulator simulator;

		public PhysicsSimulator Simulator
		{
			get { return simulator; }
		}

		public void Initialize()
		{
			simulator = new PhysicsSimulator(Vector2.Zero);
		}

		/// <summary>
		/// A disabled simulator does not move its bodies; the event is raised all the same.
		/// </summary>
		public void Update(float elapsedTime)
		{
			simulator.Update(elapsedTime);

			if (OnAfterUpdate != null) OnAfterUpdate();
		}

		/// <summary>
		/// Drops the simulator, with every body in it, and the handlers of OnAfterUpdate.
		/// </summary>
		public void Dispose()
		{
			simulator = null;
			OnAfterUpdate = null;
		}
	}
}
