namespace Tomahawk.Runtime.Resources.Generic
{
    /// <summary>
    /// A curve asset, loaded by name through the engine's content manager when it is built.
    /// </summary>
    public class Curve
    {
        private Microsoft.Xna.Framework.Curve xnaCurve;

        /// <summary>
        /// The loaded XNA curve.
        /// </summary>
        public Microsoft.Xna.Framework.Curve XnaCurve
        {
            get { return xnaCurve; }
        }

        public Curve(string assetName)
        {
            xnaCurve = Engine.Instance.Content.Load<Microsoft.Xna.Framework.Curve>(assetName);
        }
    }
}
