// Small replacement for FarseerGames.FarseerPhysics.Collisions.CollisionEventHandler (Farseer
// Physics 2.x, which no package registry serves): the type of Geom.OnCollision.
namespace FarseerGames.FarseerPhysics.Collisions
{
    /// <summary>
    /// Called when two geoms overlap; the geom that holds the handler comes first. Answering
    /// false leaves the overlap unresolved.
    /// </summary>
    public delegate bool CollisionEventHandler(Geom geometry1, Geom geometry2, ContactList contactList);
}
