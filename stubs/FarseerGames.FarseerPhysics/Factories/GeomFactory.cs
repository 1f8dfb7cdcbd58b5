// Small replacement for FarseerGames.FarseerPhysics.Factories.GeomFactory (Farseer Physics 2.x,
// which no package registry serves): makes a rectangle geom and adds it to the simulator.
using FarseerGames.FarseerPhysics.Collisions;
using FarseerGames.FarseerPhysics.Dynamics;

namespace FarseerGames.FarseerPhysics.Factories
{
    /// <summary>
    /// Makes geoms.
    /// </summary>
    public class GeomFactory
    {
        #region Fields

        private static readonly GeomFactory instance = new GeomFactory();

        #endregion

        #region Properties

        public static GeomFactory Instance
        {
            get { return instance; }
        }

        #endregion

        #region Constructors

        private GeomFactory()
        {
        }

        #endregion

        #region Methods

        /// <summary>
        /// A width by height rectangle centred on the body, added to the simulator.
        /// </summary>
        public Geom CreateRectangleGeom(PhysicsSimulator physicsSimulator, Body body, float width, float height)
        {
            Geom geom = new Geom(body, width, height);
            physicsSimulator.Add(geom);
            return geom;
        }

        #endregion
    }
}
