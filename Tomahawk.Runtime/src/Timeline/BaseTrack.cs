/*
 * Defines timeline tracks that drive a value on a target object over time. A track is connected to
 * its target first. Connect keeps the object and, when a member name is given, looks up a public
 * field or property of that name by reflection, which SetPropertyValue then writes. As a
 * LoadableResource, each track registers with the engine's resource manager, when one exists, as
 * it is built, and it loads its curves in OnLoad. The position track evaluates its two curves at a
 * given time in Update and moves a UI control.
 */
using System;
using System.Linq;
using System.Reflection;
using System.Xml.Serialization;

using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Content;

using Tomahawk.Runtime.Logic.UI;
using Tomahawk.Runtime.Resources;

namespace Tomahawk.Runtime.Timeline
{
    public abstract class BaseTrack : LoadableResource
    {
        /// <summary>
        /// Enum of some typical interpolation methods.
        /// </summary>
        public enum InterpolationMethod
        {
            Lerp,
            Spline,
        }

        [XmlAttribute("Name")] public string name = "";
        [XmlAttribute("Target")] public string targetName = "";
        [XmlAttribute("Property")] public string propertyName = "";
        [XmlAttribute("Interpolation")] public InterpolationMethod interpolation;

        protected object target;
        protected FieldInfo fieldInfo;
        protected PropertyInfo propertyInfo;
        
        // Construct
        public BaseTrack()
        {
        }
        
        public BaseTrack(string name)
        {
            this.name = name;
        }

        // Connect the target object
        public bool Connect( object target )
        {
            if (target == null) return false;

            Type targetType = target.GetType();
            this.target = target;
            // An empty member name means the track drives the target as a whole, so Connect
            // succeeds without any lookup.
            bool hasProperty = propertyName != "";

            if (hasProperty)
            {
                fieldInfo = targetType.GetField(propertyName);
                propertyInfo = targetType.GetProperty(propertyName);
            }

            // Returns false only when a name was given and neither a field nor a property matched;
            // the target is kept either way.
            return !hasProperty || fieldInfo != null || propertyInfo != null;
        }

        protected bool SetPropertyValue<T>(T value)
        {
            // A field of that name is written in preference to a property. With neither resolved,
            // nothing is written and the result is false.
            if (fieldInfo != null)
            {
                fieldInfo.SetValue(target, value);
                return true;
            }
            else if (propertyInfo != null)
            {
                // The null index argument addresses a non-indexed property.
                propertyInfo.SetValue(target, value, null);
                return true;
            }

            return false;
        }
        
        /// <summary>
        /// Callback from the playback
        /// </summary>
        /// <param name="mode"></param>
        public virtual void OnPlayModeChanged(SyncGroup.PlayMode mode)
        {
        }

        // Curve loader
        protected Curve LoadCurve( ContentManager contentManager, string curve )
        {
            // An empty asset name means no curve, and the content manager is not asked.
            if (curve.Length == 0) return null;
            try
            {
                return contentManager.Load<Curve>(curve);
            }
            catch
            {
                // Any load failure becomes a missing curve, which Update later reports by
                // returning false.
                return null;
            }
        }
        
        /// <summary>
        /// Sort the keys so the Update method can evaluate the proper value
        /// </summary>
        public abstract void SortKeys();

        /// <summary>
        /// Callback from the playback
        /// </summary>
        /// <param name="time"></param>
        /// <returns></returns>
        public abstract bool Update(float time);

        /// <summary>
        /// With nothing to load here, LoadContents marks the track ready.
        /// </summary>
        protected override bool OnLoad(GraphicsDevice graphics, ContentManager contentManager)
        {
            return true;
        }

    }


    #region Track Derivations

    public sealed class UIControlPositionTrack : BaseTrack
    {
        [XmlElement("X")] public string x = "";
        [XmlElement("Y")] public string y = "";
        
        private Curve curveX;
        private Curve curveY;

        // Construct
        public UIControlPositionTrack()
        {
        }
        
        public UIControlPositionTrack( string name ) : base(name)
        {
        }
        
        protected override bool OnLoad( GraphicsDevice graphics, ContentManager contentManager )
        {
            curveX = LoadCurve( contentManager, x );
            curveY = LoadCurve( contentManager, y );

            // The result stays true even if a curve failed to load; Update checks the curves
            // instead.
            return base.OnLoad( graphics, contentManager );
        }

        public override void SortKeys()
        {
        }

        public override bool Update( float time )
        {
            // Both curves must be present and the target must be a placeable UI control; otherwise
            // nothing moves.
            if (curveX == null || curveY == null) return false;
            XUIPlaceableControl control = target as XUIPlaceableControl;
            if ( control != null )
            {
                float x = curveX.Evaluate(time);
                float y = curveY.Evaluate(time);

                control.SetPosition(x, y);
                return true;
            }
            
            return false;
        }
    }

    #endregion
}
