// Small replacement for FarseerGames.FarseerPhysics.Factories.JointFactory (Farseer Physics 2.x,
// which no package registry serves): makes a fixed-angle joint and adds it to the simulator.
using FarseerGames.FarseerPhysics.Dynamics;
using FarseerGames.FarseerPhysics.Dynamics.Joints;

namespace FarseerGames.FarseerPhysics.Factories
{
    /// <summary>
    /// Makes joints.
    /// </summary>
    public class JointFactory
    {
        #region Fields

        private static readonly JointFactory instance = new JointFactory();

        #endregion

        #region Properties

        public static JointFactory Instance
        {
            get { return instance; }
        }

        #endregion

        #region Constructors

        private JointFactory()
        {
        }

        #endregion

        #region Methods

        /// <summary>
        /// A joint holding the body at its present angle, added to the simulator.
        /// </summary>
        public FixedAngleJoint CreateFixedAngleJoint(PhysicsSimulator physicsSimulator, Body body)
        {
            FixedAngleJoint joint = new FixedAngleJoint(body);
            physicsSimulator.Add(joint);
            return joint;
        }

        #endregion
    }
}
