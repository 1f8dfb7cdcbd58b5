/*
 * Owns a single physics scene, created through the engine's physics service, and maps collision
 * components to the physics actors that stand for them. Link stores the component in the actor's
 * Data field so that results can be traced back to it. Simulate starts a step, and WaitForResults
 * collects it and notifies components of collisions and trigger contacts. UpdateWorld then copies
 * poses between scene nodes and physics bodies according to each actor's type. Unlink clears the
 * back-reference, so later results for that actor are ignored.
 */
#region Using directives
using System;
using System.Collections.Generic;
using System.Xml.Serialization;

using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Input;

using Tomahawk.Runtime.Logic;
using Tomahawk.Runtime.Physics.Interfaces;
using Tomahawk.Resources.Physics;
#endregion

namespace Tomahawk.Runtime.Physics
{
	/// <summary>
	/// This class provides integration with the physics API
	/// </summary>
	public class PhysicsManager : IDisposable
	{
		IPhysicsScene scene;

		public IPhysicsScene Scene
		{
			get { return scene; }
		}

		/// <summary>
		/// Keyed by component; Link throws when a component is already linked.
		/// </summary>
		Dictionary<XCollisionComponent, IPhysicsActor> linkedActors = new Dictionary<XCollisionComponent, IPhysicsActor>();

		public PhysicsManager()
		{
			PhysicsSceneDesc desc = new PhysicsSceneDesc();

			Engine.Instance.PhysService.CreateScene(desc, out scene);
		}

		public virtual void Dispose()
		{
			scene.Dispose();
		}

		public void Link(XCollisionComponent actor, IPhysicsActor physActor)
		{
			physActor.Data = actor;
			linkedActors.Add(actor, physActor);
		}

		public void Unlink(XCollisionComponent actor)
		{
			IPhysicsActor physActor = null;
			if (linkedActors.TryGetValue(actor, out physActor))
			{
				physActor.Data = null;
			}
			// Removing an unknown component does nothing, so calling Unlink twice is harmless.
			linkedActors.Remove(actor);

		}

		public void Simulate(float elapsedTime)
		{
			scene.Simulate(elapsedTime);
		}

		public void WaitForResults()
		{
			List<Collision> collisions;
			List<Contact> contacts;
			scene.WaitForResults(out collisions, out contacts);

			XObject data0;
			XObject data1;

			// Both parties to a collision hear about each other. A pair is skipped when either
			// Data is not a collision component, such as an unlinked actor whose Data is null.
			foreach (Collision e in collisions)
			{
				data0 = e.actor0.Data;
				data1 = e.actor1.Data;

				if (data0 is XCollisionComponent && data1 is XCollisionComponent)
				{
					XCollisionComponent a = (XCollisionComponent)data0;
					XCollisionComponent b = (XCollisionComponent)data1;

					a.NotifyCollision(b);
					b.NotifyCollision(a);
				}
			}

			// For trigger contacts, only the trigger is notified, with the actor it touched and
			// the contact type.
			foreach (Contact c in contacts)
			{
				data0 = c.trigger.Data;
				data1 = c.actor.Data;
				if (data0 is XCollisionComponent && data1 is XCollisionComponent)
				{
					XCollisionComponent trigger = (XCollisionComponent)data0;
					XCollisionComponent actor = (XCollisionComponent)data1;

					trigger.NotifyContact(actor, c.type);
				}
			}
		}

		public void UpdateWorld()
		{
			foreach (KeyValuePair<XCollisionComponent, IPhysicsActor> elem in linkedActors)
			{
				XActor targetActor = elem.Key.Owner;
				IPhysicsActor targetPhysActor = elem.Value;

				// Kinematic bodies are moved to the scene node pose. Dynamic and static bodies
				// copy their physics pose back onto the actor.
				switch (targetPhysActor.PhysicsType)
				{
					case PhysicsActorType.KINEMATIC:
						Vector3 position = targetActor.SceneComponent.SceneNode.Position;
						Quaternion rotation = targetActor.SceneComponent.SceneNode.Rotation;
						targetPhysActor.MoveTo("root", position, rotation);
						break;
					case PhysicsActorType.Dynamic:
					case PhysicsActorType.Static:
						Vector3 currentPos = targetPhysActor.GetLocation("root");
						Quaternion currentRotation = targetPhysActor.GetRotation("root");
						targetActor.SetLocation(currentPos);
						targetActor.SetRotation(currentRotation);
						break;
					case PhysicsActorType.None:
						break;
				}

			}

		}

	}
}
