namespace Tomahawk.Resources.Physics
{
    /// <summary>
    /// How a physics actor moves: static bodies drive their actor, dynamic and kinematic bodies
    /// follow it.
    /// </summary>
    public enum PhysicsActorType
    {
        None,
        Static,
        Dynamic,
        KINEMATIC
    }
}
