/*
 * Holds every game object created through the singleton world, indexed by name and kept in one
 * flat list plus typed sublists for scene components, controllers (all, AI and local) and UI
 * scenes. CreateObject instantiates or deserializes an object, registerObject files it into each
 * matching list, and DeferedDestroyObject only marks objects, which destroyMarkedObjects later
 * removes from every list. OnUpdate first purges marked objects and then updates each other object
 * that is ready and not paused. PreRender runs the scene and UI pre-render passes before rendering
 * the objects that ask for it. Registration and removal must touch the same lists, or the typed
 * sublists drift out of step with worldObjectList.
 */
#region Using directives
using System;
using System.Collections.Generic;


using Tomahawk.Serialization.SerialBoost;

using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Input;

using Tomahawk.Runtime;

using Tomahawk.Runtime.Input;
using Tomahawk.Runtime.Logic.UI;
using Tomahawk.Runtime.Debug.Exceptions;
#endregion

namespace Tomahawk.Runtime.Logic
{
    /// <summary>
    /// The XWorld class wraps all game object in the running world. An overall access
    /// object related to Engine is handled by this object, it can also be seen as the 
    /// game loop processor. Hence XWorld calls for Update and Render of its children,
    /// which also process their children. 
    /// </summary>
    public class XWorld : XObject
    {
        #region Static fields

        /// <summary>
        /// Sole instance, built by the static constructor; the instance constructor is private, so
        /// Instance is the only way to reach the world.
        /// </summary>
        static XWorld instance;
        
        #endregion

        #region Fields
        /// <summary>
        /// All objects in this container have a name associated with them (which could
        /// be unique or non-unique,the former being preferred).
        /// </summary>
        Dictionary<string, XObject> worldObjects;

        /// <summary>
        /// Plain list of all objects in the world. This is a redundant data structure
        /// but provides fastest iteration when needed without conversions from dictionary
        /// based collections.
        /// </summary>
        List<XObject> worldObjectList;
        
        /// <summary>
        /// Typed sublists, filled by registerObject and emptied by destroyMarkedObjects. An object
        /// lands in every list whose type it matches, so an XAIController sits in both
        /// controllerList and aiControllerList.
        /// </summary>
        List<XSceneComponent> sceneObjectList;
        List<XController> controllerList;
		List<XLocalController> localControllerList;
		List<XAIController> aiControllerList;
        List<XUIScene> uiObjectList;

        /// <summary>
        /// Shared by all types and never reset, so automatic suffixes keep growing across the whole
        /// run rather than starting at 0 for each type.
        /// </summary>
        static int objectIndex = 0;

        /// <summary>
        /// Last value passed to PauseGame, read back through IsGamePaused.
        /// </summary>
        bool gamePaused;
        #endregion

        #region Constructors
        private XWorld()
        {
            worldObjects = new Dictionary<string, XObject>();
            worldObjectList = new List<XObject>();
            sceneObjectList = new List<XSceneComponent>();
            uiObjectList = new List<XUIScene>();
            controllerList = new List<XController>();
			aiControllerList = new List<XAIController>();
			localControllerList = new List<XLocalController>();
            UpdateRequired = true;
        }
        #endregion

        #region Static members
        public static XWorld Instance
        {
            get { return instance; }
        }
        /// <summary>
        /// The static constructor runs once, before Instance is first read, so callers never see a
        /// null or uninitialized world.
        /// </summary>
        static XWorld()
        {
            instance = new XWorld();
            instance.Initialize();
            instance.PausableObject = false;
        }
        #endregion

        #region Getters/Setters
        /// <summary>
        /// Returns null when no object has that name, rather than throwing.
        /// </summary>
        public XObject GetObject(string name)
        {
            XObject obj = null;
            worldObjects.TryGetValue(name, out obj);
            return obj;
        }

        /// <summary>
        /// Builds a fresh list on each call by testing every object against T, in registration
        /// order, so the cost grows with the size of the world.
        /// </summary>
        public List<T> GetOjects<T>()
            where T : XObject
        {
            List<T> list = new List<T>();

            foreach (XObject obj in worldObjectList)
            {
                if (obj is T)
                {
                    list.Add(obj as T);
                }
            }

            return list;
        }

        /// <summary>
        /// Returns a copy, so callers may keep or change the array without touching the world's
        /// list, and controllers destroyed later stay in the copy.
        /// </summary>
        public XController[] GetControllers()
        {
            XController[] list = new XController[controllerList.Count];
            controllerList.CopyTo(list);

            return list;
        }

        public XLocalController[] GetLocalControllers()
        {
            XLocalController[] list = new XLocalController[localControllerList.Count];
            localControllerList.CopyTo(list);

            return list;
            
        }

		public XAIController[] GetAIControllers()
		{
			XAIController[] list = new XAIController[aiControllerList.Count];
			aiControllerList.CopyTo(list);

			return list;
		}
		#endregion
		
		#region Item generation
		/// <summary>
		/// The convenience overloads all forward to the six-argument CreateObject with
		/// checkUnpackaged false. Overloads without autoInitialize pass true, those without a name
		/// pass "" so a name is generated, and those without a template pass "" so a plain instance
		/// is created.
		/// </summary>
		public XObject CreateObject(Type objectType, string name)
        {
            return CreateObject(false, true, objectType, null, name, "");
		}

        public XObject CreateObject(bool autoInitialize, Type objectType, string name)
        {
            return CreateObject(false, autoInitialize, objectType, null, name, "");
		}

		public XObject CreateObject(Type objectType, XObject parentObj, string name)
        {
			return CreateObject(false, true, objectType, parentObj, name, "");
		}

		public XObject CreateObject(bool autoInitialize, Type objectType, XObject parentObj, string name)
        {
			return CreateObject(false, autoInitialize, objectType, parentObj, name, "");
		}
		
		public XObject CreateObject(Type objectType)
        {
            return CreateObject(false, true, objectType, null, "", "");
		}

        public XObject CreateObject(bool autoInitialize, Type objectType)
        {
            return CreateObject(false, autoInitialize, objectType, null, "", "");
		}

		public XObject CreateObject(Type objectType, XObject parentObj)
        {
			return CreateObject(false, true, objectType, parentObj, "", "");
		}

		public XObject CreateObject(bool autoInitialize, Type objectType, XObject parentObj)
        {
			return CreateObject(false, autoInitialize, objectType, parentObj, "", "");
		}
		
		public XObject CreateObject(Type objectType, string name, string template)
        {
			return CreateObject(false, true, objectType, null, name, template);
		}

		public XObject CreateObject(bool autoInitialize, Type objectType, string name, string template)
        {
			return CreateObject(false, autoInitialize, objectType, null, name, template);
		}

		public XObject CreateObject(Type objectType, XObject parentObj, string name, string template)
        {
			return CreateObject(false, true, objectType, parentObj, name, template);
		}

		public XObject CreateObject(bool autoInitialize, Type objectType, XObject parentObj, string name, string template)
        {
			return CreateObject(false, autoInitialize, objectType, parentObj, name, template);
		}

        /// <summary>
        /// A non-empty template deserializes the object from it and passes checkUnpackaged through;
        /// an empty template creates a default instance of objectType.
        /// </summary>
        public XObject CreateObject(bool checkUnpackaged, bool autoInitialize, Type objectType, XObject parentObj, string name, string template)
        {
            XObject newXObj = null;

            // Rejects types outside the XObject hierarchy before any instance is made.
            if (!typeof(XObject).IsAssignableFrom(objectType))
            {
                throw new Exception("XWorld exception: Cannot create objects of type: " + objectType.Name + " because if doesn't derive from XObject");
            }

            // Instantiate new object
            if (template == "")
            {
                newXObj = (XObject) SerialBoost.Instance.CreateInstance(objectType);
                newXObj.AutoInit = autoInitialize;
            }
            else
            {
				try
				{
					newXObj = (XObject)SerialBoost.Instance.Deserialize(checkUnpackaged, objectType, template);
					newXObj.AutoInit = autoInitialize;
				}
				catch (Exception e)
				{
					throw e;
				}
            }

            // Registration comes before Initialize, so the object already has its name, parent and
            // list entries when its initialization runs. When AutoInit is false, calling
            // Initialize is left to the caller.
            registerObject(parentObj, name, newXObj);

            if (newXObj.AutoInit)
            {
                newXObj.Initialize();
            }

            return newXObj;
        }

        /// <summary>
        /// An empty name is replaced by a generated one. Dictionary.Add throws on a name that is
        /// already registered, and that happens after SetParent and SetName have run but before any
        /// list has been touched.
        /// </summary>
        public void registerObject(XObject parentObj, string name, XObject newXObj)
        {
            // Name creation or registration
            if (name == "")
            {
                name = generateObjectName(newXObj.GetType());
            }

            // Register parenting
            newXObj.SetParent( parentObj );

            // Register name and object
            newXObj.SetName(name);
            worldObjects.Add(name, newXObj);
            worldObjectList.Add(newXObj);


			XSceneComponent sceneObject = newXObj as XSceneComponent;
            if (sceneObject != null)
            {
                sceneObjectList.Add(sceneObject);
            }
			
			XController controller = (newXObj as XController);
			XAIController aiController;
			XLocalController localController;

			if (controller != null)
			{
				controllerList.Add(controller);

				aiController = controller as XAIController;
				if( aiController != null )
				{
					aiControllerList.Add( aiController );
				}

				localController = controller as XLocalController;
				if( localController != null )
				{
					localControllerList.Add( localController );
				}
			}
					
            XUIScene uiObject = newXObj as XUIScene;
			if (uiObject != null)
            {
                uiObjectList.Add(uiObject);
            }
        }

        /// <summary>
        /// Tries TypeName_N with the shared counter and bumps it on every attempt until the name is
        /// free. For example, if objectIndex is 7 and "XPawn_7" is taken, it returns "XPawn_8" and
        /// leaves the counter at 9.
        /// </summary>
        private string generateObjectName(Type objType)
        {
            string candidateName = "";

            XObject aux = null;
            bool searchForName = false;

            // Search for a valid automatic name, a name which hasn't been previously assigned 
            while (searchForName == false)
            {
                candidateName = String.Format("{0}_{1}", objType.Name, objectIndex++);
                searchForName = !worldObjects.TryGetValue(candidateName, out aux);
            }
            
            return candidateName;
        }
        #endregion

        #region Internal methods
        /// <summary>
        /// Repeats destroyMarkedObjects until a pass removes nothing; the starting value only needs
        /// to be positive for the first pass to run. Extra passes pick up objects marked by destroy
        /// callbacks after a pass has moved past them, and passes that stopped early.
        /// </summary>
        internal void DestroyAllPendantObjects()
        {
            for (int r = 666; r > 0; r = destroyMarkedObjects())
            {
                // nothing
            }
        }

        /// <summary>
        /// Marks depth-first, so every descendant is marked before the object itself. Nothing is
        /// removed here: objects stay registered and visible until destroyMarkedObjects runs, at
        /// the start of the next world update or in DestroyAllPendantObjects.
        /// </summary>
        internal void DeferedDestroyObject(XObject objDestroy)
        {
            // First destroy object's children

            foreach (XObject xObj in worldObjects.Values)
            {
                if (xObj.Parent == objDestroy)
                {
                    DeferedDestroyObject(xObj);
                }
            }
            objDestroy.MarkForDestruction();
        }

        /// <returns>Number of objects destroyed</returns>
        private int destroyMarkedObjects()
        {
            int destroyed = 0;

            try
            {
                // Walks backward so that removing the current entry does not shift the entries
                // still to be visited.
                for (int i = worldObjectList.Count - 1; i >= 0; i--)
                {
                    XObject xObject = worldObjectList[i];

                    if (xObject.MarkedForDestruction)
                    {
                        // OnBeforeDestroy runs while the object is still registered under its name
                        // and present in every list; OnAfterDestroy runs only once it is gone from
                        // all of them.
                        xObject.OnBeforeDestroy();
                        worldObjects.Remove(xObject.Name); // dictionary
                        worldObjectList.Remove(xObject);

                        XSceneComponent sceneObject = xObject as XSceneComponent;
                        if (sceneObject != null)
                        {
                            sceneObjectList.Remove(sceneObject);
                        }
                        
                        XUIScene uiObject = xObject as XUIScene;
                        if (uiObject != null)
                        {
                            uiObjectList.Remove(uiObject);
                        }
                        
                        XController controller = (xObject as XController);
						XAIController aiController;
						XLocalController localController;

						if (controller != null)
                        {
                            controllerList.Remove(controller);

							aiController = controller as XAIController;
							if( aiController != null )
							{
								aiControllerList.Remove( aiController );
							}

							localController = controller as XLocalController;
							if( localController != null )
							{
								localControllerList.Remove( localController );
							}
						}
						
                        destroyed++;

                        xObject.OnAfterDestroy();
                    }
                }
            }
#pragma warning disable
            catch (ArgumentOutOfRangeException rangeExc)
            {
                // Ignore, since destroying an item here will cause majority of cases iteration to break
            }
#pragma warning restore

            // If the callbacks shrink the list so that an index falls out of range, the pass stops
            // early and returns the count so far. DestroyAllPendantObjects then runs another pass,
            // while OnUpdate leaves the rest for the next frame.
            return destroyed;
        }
        #endregion

        #region Engine methods
        protected override void OnUpdate(float elapsedTime)
        {
			base.OnUpdate(elapsedTime);

            // Purging first means objects marked during the last frame are gone before anything
            // updates against them.
            destroyMarkedObjects();
            
            try
            {
                // Count is read on every iteration, so objects appended during this loop, for
                // example ones created by an update, are updated in the same frame.
                for (int i = 0; i < worldObjectList.Count; i++)
                {
                    XObject aux = worldObjectList[i];
                    // The check against this keeps the world from updating itself through its own
                    // list.
                    if (aux != this && aux.IsReady && !aux.Paused)
                    {
                        aux.Update(elapsedTime);
                    }
                }
            }
            catch (XEngineException exc)
            {
                // Any XEngineException ends this frame's loop and leaves the later objects
                // un-updated; only critical ones propagate further.
                if (exc.Severity == ExceptionSeverity.Critical)
                {
                    throw exc;
                }
            }
        }

        /// <summary>
        /// Only objects flagged as pausable change state; the world itself was made non-pausable in
        /// the static constructor.
        /// </summary>
        public void PauseGame(bool bGamePaused)
        {
            foreach (XObject xObject in worldObjectList)
            {
                if(xObject.IsPausableObject)
                    xObject.Paused = bGamePaused;
            }
            this.gamePaused = bGamePaused;
        }

        public bool IsGamePaused
        {
            get { return gamePaused; }
        }


        internal void PreRender()
        {
            // pre-render scene contents, i.e animate camera, skeletons, ...
            foreach (XSceneComponent sceneObject in sceneObjectList)
            {
                sceneObject.PreRender();
            }
            
            // pre-render UI contents
			foreach (XUIScene uiScene in uiObjectList)
            {
                uiScene.PreRender();
            }

            // finally render those objects that do not depend on any other renderable object (i.e Mesh depends on camera)
            try
            {
                // An out-of-range index ends the render pass quietly, and the objects after it are
                // not rendered that frame.
                for (int i = 0; i < worldObjects.Count; i++)
                {
                    if (worldObjectList[i].RenderRequired)
                    {
                        worldObjectList[i].Render();
                    }
                }
            }
#pragma warning disable
            catch (ArgumentOutOfRangeException rangeExc)
            {
                // Ignore
            }
#pragma warning restore
        }

        #endregion
		
		/// <summary>
		/// Checks only direct children, and always scans the whole world. An object with no
		/// children counts as having all children started.
		/// </summary>
		internal bool AllChildrenStarted(XObject xObject)
        {
            bool allStarted = true;

            foreach (XObject x in worldObjectList)
            {
                if (x.Parent == xObject && x.Started == false)
                {
                    allStarted = false;
                }
            }

            return allStarted;
        }

    }
}
