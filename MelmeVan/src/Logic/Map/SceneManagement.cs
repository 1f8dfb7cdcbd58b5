/*
 * Scene layering for a map: ten child Grid objects, one per depth layer. In OnInitialize the grids
 * are created, each is given a fixed depth, and then each is initialized. AddElement routes a map
 * element to a grid by its layer. OnPostBeginPlay calls Put on every grid, and Update passes the
 * camera position to every grid.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

using Tomahawk.Runtime.Logic;

namespace MelmeVan.Logic.Map
{
    public class SceneManagement : XObject
    {
        /// <summary>
        /// Must stay at ten to match the depth assignments below and the indices 0 to 9 used in
        /// AddElement.
        /// </summary>
        static int numLayers = 10;

        private Grid[] gridMatrixArray;

        public SceneManagement() { }

        protected override void OnInitialize()
        {
            base.OnInitialize();

            gridMatrixArray = new Grid[numLayers];

            for (int i = 0; i < numLayers; i++)
            {
                gridMatrixArray[i] = (Grid)XWorld.Instance.CreateObject(false, typeof(Grid), this, "GridMatrix" + i, "");
            }

            // Depth rises with the index: indices 0 to 3 are the background layers, 4 to 6 the
            // platform layers around zero, and 7 to 9 the foreground layers.
            gridMatrixArray[0].Depth = -500.0f; 
            gridMatrixArray[1].Depth = -50.0f;
            gridMatrixArray[2].Depth = -30.0f;
            gridMatrixArray[3].Depth = -10.0f;
            
            gridMatrixArray[4].Depth = -0.25f;
            gridMatrixArray[5].Depth = 0.0f;
            gridMatrixArray[6].Depth = 0.25f;
            
            gridMatrixArray[7].Depth = 10.0f;
            gridMatrixArray[8].Depth = 20.0f;
            gridMatrixArray[9].Depth = 30.0f;

            // Every grid has its Depth set before any grid is initialized.
            for (int i = 0; i < numLayers; i++)
                gridMatrixArray[i].Initialize();
        }

        public void AddElement(MapElement mapElement)
        {
            // Background numbering runs opposite to the index: Background1 goes to index 3 (depth
            // -10) and Background3 to index 1 (depth -50). A layer with no case here is not added
            // to any grid.
            switch (mapElement.Layer)
            {
                case MapElement.MapLayers.AbsoluteBackground:
                    gridMatrixArray[0].AddElement(mapElement);
                    break;
                
                case MapElement.MapLayers.Background1:
                    gridMatrixArray[3].AddElement(mapElement);
                    break;
                
                case MapElement.MapLayers.Background2:
                    gridMatrixArray[2].AddElement(mapElement);
                    break;

                case MapElement.MapLayers.Background3:
                    gridMatrixArray[1].AddElement(mapElement);
                    break;

                case MapElement.MapLayers.BackPlatform:
                    gridMatrixArray[4].AddElement(mapElement);
                    break;

                case MapElement.MapLayers.Platform:
                    gridMatrixArray[5].AddElement(mapElement);
                    break;

                case MapElement.MapLayers.ForePlatform:
                    gridMatrixArray[6].AddElement(mapElement);
                    break;

                case MapElement.MapLayers.Foreground1:
                    gridMatrixArray[7].AddElement(mapElement);
                    break;
                
                case MapElement.MapLayers.Foreground2:
                    gridMatrixArray[8].AddElement(mapElement);
                    break;

                case MapElement.MapLayers.Foreground3:
                    gridMatrixArray[9].AddElement(mapElement);
                    break;
            }
        }

        protected override void OnPostBeginPlay()
        {
            base.OnPostBeginPlay();

            for (int i = 0; i < numLayers; i++)
                 gridMatrixArray[i].Put();
        }

        public void Update(Vector3 cameraPosition, float elapsedTime)
        {
            for (int i = 0; i < numLayers; i++)
                gridMatrixArray[i].Update(cameraPosition);
        }
    }
}
