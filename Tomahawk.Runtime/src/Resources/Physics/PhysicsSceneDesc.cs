namespace Tomahawk.Resources.Physics
{
    /// <summary>
    /// Describes the scene a physics service creates; the default scene needs no settings.
    /// </summary>
    public class PhysicsSceneDesc
    {
    }
}
