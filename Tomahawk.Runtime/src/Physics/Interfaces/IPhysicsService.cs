/*
 * Builds a physics scene from a scene description and reports success as a bool.
 */
using Tomahawk.Resources.Physics;

namespace Tomahawk.Runtime.Physics.Interfaces
{
    public interface IPhysicsService
    {
        bool CreateScene(PhysicsSceneDesc sceneDesc, out IPhysicsScene physScene);
    }
}
