using System;
using System.Collections.Generic;
using System.Xml.Serialization;

using Tomahawk.Runtime.Debug.Exceptions;

namespace Tomahawk.Runtime.Logic
{
    /// <summary>
    /// Lifecycle: Initialize runs once. After that, each Update runs PreBeginPlay once, then
    /// PostBeginPlay once all children have started; only then does the object count as started and
    /// receive OnUpdate.
    /// </summary>
    public abstract class XObject
    {
        /// <summary>
        /// Exception thrown in case of a general problem in logics
        /// </summary>
        /// <see cref="T:Tomahawk.Runtime.Debug.Exceptions.XEngineException"/>
        public class LogicException : XEngineException
        {
            /// <summary>
            /// Initializes a new instance of the logic exception which occured because of a previous failure
            /// </summary>
            /// <param name="msg">The exception message of this current exception.</param>
            /// <param name="inner">The inner exception.</param>
            public LogicException(string msg, Exception inner) : base(ExceptionSeverity.Warning, msg, inner) { }
        };

        private string name = "";

        /// <summary>
        /// Holds a value indicating whether the internal "update" routine sould be called during this frame/step.
        /// </summary>
        private bool updateRequired = false;

        /// <summary>
        /// Indicates whether the beginplay event has been executed or not
        /// </summary>
        protected bool preBeginPlayExecuted = false;

        /// <summary>
        /// Indicates whether the beginplay event has been executed or not
        /// </summary>
        protected bool postBeginPlayExecuted = false;

        /// <summary>
        /// Indicates whether the object has been started (then it is called by the world) or not
        /// </summary>
        private bool started = false;

        private bool pausableObject = true;

        /// <summary>
        /// Holds a value indicating whether the object requires a rendering step or not
        /// </summary>
        private bool renderRequired = false;

        /// <summary>
        /// [get] Determines whether this object implements an update routine
        /// </summary>
        [System.Xml.Serialization.XmlIgnore]
        public bool UpdateRequired
        {
            get
            {
                return updateRequired;
            }
            set
            {
                updateRequired = value;
            }
        }

        /// <summary>
        /// [get] Determines whether this object is running or has not started yet
        /// </summary>
        [System.Xml.Serialization.XmlIgnore]
        public bool Started
        {
            get
            {
                return started;
            }
        }

        private bool paused = false;

        private bool initialized = false;

        private bool autoInit = true;

        private bool isReady = false;

        protected XObject parent = null;

        private List<XObject> pendantObjects;

        /// <summary>
        /// The name of the object.
        /// </summary>
        public string Name
        {
            get { return name; }
        }

        internal void SetName(string objName)
        {
            name = objName;
        }

        /// <summary>
        /// Default constructor for an abstract logic object
        /// </summary>
        public XObject()
        {
            //Make sure that the object has not started yet...
            //The world does perform a check on every spawned object.
            started = false;
            // Filled by RegisterAsChildren before Initialize, then emptied once the children are
            // initialized.
            pendantObjects = new List<XObject>();
        }

        internal void Update(float elapsedTime)
        {
            // Objects that were never initialized get no update calls at all.
            if (initialized)
            {
                //Perform logically updates and event calls if necessary
                if (!started)
                {
                    //Execute only once
                    if (!preBeginPlayExecuted)
                    {
                        OnPreBeginPlay();
                        preBeginPlayExecuted = true;
                    }
                    //Execute only if all child dependancies are ready (beginplayed)
                    if (preBeginPlayExecuted && postBeginPlayExecuted == false && XWorld.Instance.AllChildrenStarted(this))
                    {
                        OnPostBeginPlay();
                        postBeginPlayExecuted = true;
                    }
                }

                // Also true on the frame PostBeginPlay ran, so the first OnUpdate happens in that
                // same frame.
                if (preBeginPlayExecuted == true && postBeginPlayExecuted == true)
                {
                    started = true;
                    if (updateRequired)
                    {
                        OnUpdate(elapsedTime);
                    }
                }
            }
        }

        /// <summary>
        /// [get] Determines whether this object does require a rendering step at all or not. By default 'False'
        /// </summary>
        public bool RenderRequired
        {
            get
            {
                return renderRequired;
            }
            set
            {
                renderRequired = value;
            }
        }

        internal void Render()
        {
            OnRender();
        }

        /// <summary>
        /// Performs the actual rendering routine and implies new rendering jobs for the XEngine renderer.
        /// </summary>
        virtual public void OnRender()
        {

        }

        protected bool PausableObject
        {
            set
            {
                pausableObject = value;
            }
        }

        public bool IsPausableObject
        {
            get { return pausableObject; }
        }

        internal bool Paused
        {
            set
            {
                // Fires OnPause or OnResume only when the state really changes. A non-pausable
                // object logs a warning and stays unpaused.
                if (pausableObject)
                {
                    if (paused != value)
                    {
                        paused = value;
                        if (paused)
                        {
                            OnPause();
                        }
                        else
                        {
                            OnResume();
                        }
                    }
                }
                else
                {
                    Engine.Instance.DebugConsole.Warn(String.Format("Object '{0}' of type '{1}' is not pausable!", name, this.GetType()));
                    paused = false;
                }
            }
            get
            {
                return paused;
            }
        }

        virtual protected void OnPause()
        {

        }

        virtual protected void OnResume()
        {

        }

        internal bool AutoInit
        {
            set
            {
                autoInit = value;
            }
            get
            {
                return autoInit;
            }
        }

        public bool Initialized
        {
            get
            {
                return initialized;
            }
        }

        public void Initialize()
        {
            if (!initialized)
            {
                // Set before the callbacks run, so calling Initialize again from inside them does
                // nothing.
                initialized = true;
                OnRegisterChildren();
                OnInitialize();

                // Children registered in OnRegisterChildren or OnInitialize are initialized after
                // this object's own OnInitialize, except those with AutoInit off.
                initializePendantObjects();

                //Execute additional code as soon as initialized...
                OnAfterInitialize();
            }
        }

        public bool IsReady
        {
            get
            {
                // Only true is cached; a false result is checked again on every access.
                if (!isReady)
                {
                    isReady = checkResourcesReady();
                }
                return isReady;
            }
        }

        /// <summary>
        /// intial validity check on loaded resources which determines whether they're ready to use or not
        /// </summary>
        virtual protected bool checkResourcesReady()
        {
            return true;
        }

        virtual protected void OnUpdate(float elapsedTime)
        {

        }

        virtual protected void OnPreBeginPlay()
        {

        }

        virtual protected void OnPostBeginPlay()
        {

        }

        virtual protected void OnInitialize()
        {

        }

        virtual protected void OnRegisterChildren()
        {

        }

        /// <summary>
        /// internal method used to provide additional data after an object was initialized through the world
        /// </summary>
        virtual protected void OnAfterInitialize()
        {

        }

        internal void SetParent(XObject parentObj)
        {
            parent = parentObj;
        }

        public void RegisterAsChildren(XObject obj)
        {
            // Registers the child with the world first, then queues it for initialization when
            // this object initializes.
            XWorld.Instance.registerObject(this, "", obj);
            pendantObjects.Add(obj);
        }

        public XObject Parent
        {
            get
            {
                return parent;
            }
        }

        private void initializePendantObjects()
        {
            foreach (XObject obj in pendantObjects)
            {
                if (obj.autoInit)
                {
                    obj.Initialize();
                }
            }
            // Children registered after Initialize stay in this list and are never initialized
            // from here.
            pendantObjects.Clear();
        }

        private bool markedForDestruction = false;

        public bool MarkedForDestruction
        {
            get
            {
                return markedForDestruction;
            }
        }

        internal void MarkForDestruction()
        {
            markedForDestruction = true;
            OnMarkedForDestruction();
        }

        virtual public void OnMarkedForDestruction()
        {

        }

        public void Destroy()
        {
            // Destruction is deferred to the world rather than done right away.
            XWorld.Instance.DeferedDestroyObject(this);
        }

        virtual public void OnBeforeDestroy()
        {

        }

        virtual public void OnAfterDestroy()
        {

        }
    };
}
