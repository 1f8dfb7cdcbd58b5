using Microsoft.Xna.Framework.Graphics;

namespace Tomahawk.Runtime.Rendering.Materials
{
    /// <summary>
    /// The effect's SCRIPT parameter. In SAS its annotations carry the script class and the
    /// technique script; MonoGame's effect format keeps no annotation values, so no script reaches
    /// the engine: the class is the SAS default (Object) and the techniques stay as declared.
    /// </summary>
    public class SASScriptParameter : SASParameter
    {
        public enum ScriptClassType
        {
            Object,
            Scene
        }

        private ScriptClassType scriptClass = ScriptClassType.Object;

        public SASScriptParameter(EffectParameter parameter)
            : base(parameter)
        {
        }

        public ScriptClassType ScriptClass
        {
            get { return scriptClass; }
        }

        /// <summary>
        /// Runs the effect script. With no script to run the declared technique order stands, so
        /// SASEffect falls back to the effect's current (first) technique; this always succeeds.
        /// </summary>
        public bool Execute(SASEffect effect)
        {
            return true;
        }
    }
}
