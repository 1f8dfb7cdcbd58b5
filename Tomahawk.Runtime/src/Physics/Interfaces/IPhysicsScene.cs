/*
 * Contract for a physics scene: gravity access, stepping through Simulate with collisions and
 * contacts returned by WaitForResults, actor creation and removal, and line hit checks.
 */
using System;
using Microsoft.Xna.Framework;

namespace Tomahawk.Runtime.Physics.Interfaces
{
    public interface IPhysicsScene : IDisposable
    {
        Vector3 GetGravity();
        void SetGravity(Vector3 gravity);

        bool Simulate(float elapsedTime);
        bool WaitForResults(out System.Collections.Generic.List<Collision> collisions, out System.Collections.Generic.List<Contact> contacts);

        bool CreateActor(string resource, out IPhysicsActor physActor);
        bool DestroyActor(IPhysicsActor physActor);

        HitResult SingleLineCheck(Vector3 origin, Vector3 delta, HitFlags flags);
    }
}
