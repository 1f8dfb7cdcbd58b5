// Small replacement for FarseerGames.FarseerPhysics.Factories.BodyFactory (Farseer Physics 2.x,
// which no package registry serves): makes a body and adds it to the simulator.
using FarseerGames.FarseerPhysics.Dynamics;

namespace FarseerGames.FarseerPhysics.Factories
{
    /// <summary>
    /// Makes bodies.
    /// </summary>
    public class BodyFactory
    {
        #region Fields

        private static readonly BodyFactory instance = new BodyFactory();

        #endregion

        #region Properties

        public static BodyFactory Instance
        {
            get { return instance; }
        }

        #endregion

        #region Constructors

        private BodyFactory()
        {
        }

        #endregion

        #region Methods

        /// <summary>
        /// A body of the given mass, added to the simulator. The size would only give the
        /// moment of inertia; bodies here do not spin, so the collision size is the geom's.
        /// </summary>
        public Body CreateRectangleBody(PhysicsSimulator physicsSimulator, float width, float height, float mass)
        {
            Body body = new Body(mass);
            physicsSimulator.Add(body);
            return body;
        }

        #endregion
    }
}
