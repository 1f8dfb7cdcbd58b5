namespace Tomahawk.Resources.Physics
{
    /// <summary>
    /// How a physics actor moves: static and dynamic bodies drive their actor, kinematic bodies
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
