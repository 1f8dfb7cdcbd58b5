/*
 * Defines the contract for a physics actor, a loadable resource whose bodies are picked by name
 * for mass, pose, moves, forces and torques. It also defines the flags and result record used by
 * line hit checks.
 */
using System;
using Microsoft.Xna.Framework;
using Tomahawk.Runtime.Logic;
using Tomahawk.Runtime.Resources;
using Tomahawk.Resources.Physics;

namespace Tomahawk.Runtime.Physics.Interfaces
{
    /// <summary>
    /// Flags combine bitwise: static is 2, interp is 4 and dynamic is 8. AllActors is 255, which
    /// sets all of the low eight bits, so it matches all three kinds.
    /// </summary>
    [Flags]
    public enum HitFlags
    {
        None            = 0,
        StaticActors    = 1 << 1,
        InterpActors    = 1 << 2,
        DynamicActors   = 1 << 3,
        AllActors       = 255,
    }

    public struct HitResult
    {
        public Vector3 position;
        public Vector3 normal;
        public IPhysicsActor actor;
        public string element;
    }

    public interface IPhysicsActor : ILoadableResource
    {
        PhysicsActorType PhysicsType { get; }
        XObject Data { get; set; }

        void SetMass(float mass, string bodyName);
        float GetMass(string bodyName);

        Vector3 GetLocation(string bodyName);
        Quaternion GetRotation(string bodyName);

        bool MoveTo(string bodyName, Vector3 location, Quaternion rotation);

        bool AddWorldForce(string bodyName, Vector3 force, Vector3 position);
        bool AddLocalForce(string bodyName, Vector3 force, Vector3 position);
        bool AddWorldTorque(string bodyName, Vector3 torque);
        bool AddLocalTorque(string bodyName, Vector3 torque);
    }
}
