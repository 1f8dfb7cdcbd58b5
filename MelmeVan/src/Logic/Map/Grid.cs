using System;
using System.Collections.Generic;
using System.Linq;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Tomahawk;
using Tomahawk.Runtime;
using Tomahawk.Runtime.Logic;
using MelmeVan.Logic.Map.MapElements;

namespace MelmeVan.Logic.Map
{
    /// <summary>
    /// Splits the map into cells of one viewport each; elements are activated only when they lie in
    /// the camera's cell or a neighbouring one and overlap the visible rectangle.
    /// </summary>
    public class Grid : XObject
    {
        #region Atributos
        public string ID;
        public int SizeX;
        public int SizeY;

        public int GridSizeX;
        public int GridSizeY;

        public List<MapElement> CandidateList = new List<MapElement>();
        /// <summary>
        /// Indexed [column, row]; cell [0,0] holds the minimum X and Y and the last cell the
        /// maximum, which AddElement and Update rely on.
        /// </summary>
        private GridCell[,] gridMatrix;
        
        // Establece la profundidad de estas celdas
        public float Depth = 0;
        private int width;
        private int height;
        
        private Vector3 lastCameraPosition;

        private int currentRow;
        private int currentColumn;

        /// <summary>
        /// Depth scaled by -0.35, used to shift the thresholds that decide whether a neighbouring
        /// cell is checked.
        /// </summary>
        private float deepthAjustment;
        #endregion

        #region Clases
        /// <summary>
        /// One screen-sized cell and the elements that overlap it; an element spanning several
        /// cells is stored in each of them.
        /// </summary>
        private class GridCell
        {
            public int X;
            public int Y;
            private bool empty;


            private MapElement[] mapElementArray;

            #region Constructores
            public GridCell(int X, int Y)
            {
                // Starts with one slot; AddElement doubles the capacity when no null slot is left,
                // so sizes go 1, 2, 4, 8.
                mapElementArray = new MapElement[1];
                empty = true;

                this.X = X;
                this.Y = Y;
            }
            #endregion

            public void AddElement(MapElement mapElement)
            {
                bool added = false;
                for (int i = 0; i < mapElementArray.Count() && !added; i++)
                {
                    if (mapElementArray[i] == null)
                    {
                        mapElementArray[i] = mapElement;
                        added = true;
                    }
                }

                if (!added)
                {
                    // The clone keeps the old contents while the array is reallocated; the new
                    // element goes into the first slot past the old length.
                    MapElement[] oldElements = (MapElement[])mapElementArray.Clone();
                    mapElementArray = new MapElement[mapElementArray.Length * 2];
                    oldElements.CopyTo(mapElementArray, 0);
                    mapElementArray[oldElements.Length] = mapElement;
                }

                this.empty = false;
            }
            
            public void SetVisibility(bool visibility)
            {
                for (int i = 0; i < mapElementArray.Count(); i++)
                {
                    if (mapElementArray[i] != null)
                    {
                        mapElementArray[i].SetActive(visibility);
                    }
                }
            }

            /// <summary>
            /// Only elements whose Active flag is set in the map are tested; the hide-all pass
            /// changes their visibility, not that flag.
            /// </summary>
            public void SetVisibility(bool visibility, float xMin, float xMax, float yMin, float yMax)
            {
                if (mapElementArray[0] != null)
                {
                    // The margin comes from the first element's layer only and is applied to the
                    // whole cell; if that slot is empty no margin is added. The value is negated,
                    // so a negative Z widens the range.
                    float ajuste = mapElementArray[0].GetZfromLayer() * 0.5f;
                    ajuste *= -1;
                    xMin -= ajuste;
                    xMax += ajuste;
                    yMin -= ajuste;
                    yMax += ajuste;
                }

              
                for (int i = 0; i < mapElementArray.Count(); i++)
                {
                    if (mapElementArray[i] != null && mapElementArray[i].Active)
                    {
                        MapElement mapElement = mapElementArray[i];
                        Vector2 scale = mapElement.GetAbsoluteDimensions();
                        
                        float sizeX = scale.X/2;
                        float sizeY = scale.Y/2;

                        // An element passes on an axis when its half-size span straddles either
                        // bound or its centre lies between them; the Y test is applied only after
                        // X passes.
                        if ((mapElement.MapPosition.x - sizeX <= xMin && mapElement.MapPosition.x + sizeX >= xMin) ||
                            (mapElement.MapPosition.x - sizeX <= xMax && mapElement.MapPosition.x + sizeX >= xMax) ||
                            (mapElement.MapPosition.x >= xMin && mapElement.MapPosition.x <= xMax))
                        {
                            if ((mapElement.MapPosition.y - sizeY <= yMin && mapElement.MapPosition.y + sizeY >= yMin) ||
                                (mapElement.MapPosition.y - sizeY <= yMax && mapElement.MapPosition.y + sizeY >= yMax) ||
                                (mapElement.MapPosition.y >= yMin && mapElement.MapPosition.y <= yMax))
                            {
                                mapElement.SetActive(visibility);
                            }
                        }
                    }
                }
            }

            public bool Contains(MapElement mapElement)
            {
                bool contains = false;
                for (int i = 0; i < mapElementArray.Count() && !contains; i++)
                {
                    if (mapElementArray[i] == mapElement)
                    {
                        contains = true;
                    }
                }

                return contains;
            }
            #region Propiedades

            /// <summary>
            /// Becomes false after the first AddElement and never goes back to true.
            /// </summary>
            public bool IsEmpty
            {
                get { return empty; }
            }

            public MapElement[] MapElementArray
            {
                get { return mapElementArray; }
            }
            #endregion
        }
        #endregion
        #region Constructores
        public Grid()
        {
            this.SizeX = 400;
            this.SizeY = 500;

            // Cell size equals the viewport in pixels, so the grid has to be built after the
            // graphics device exists.
            this.GridSizeX = Engine.Instance.GraphicsDevice.Viewport.Width;
            this.GridSizeY = Engine.Instance.GraphicsDevice.Viewport.Height;

            this.Depth = 000;
        }
        #endregion
        #region Metodos
        protected override void OnInitialize()
        {
            base.OnInitialize();

            width = 1;
            height = 1;
            // Starts as a single cell at the origin; createNewGridCell grows it as elements are
            // added.
            gridMatrix = new GridCell[width, height];
            lastCameraPosition = Vector3.Zero;

            int x = 0;
            int y = 0;
            for (int cols = 0; cols < width; cols++)
            {
                for (int rows = 0; rows < height; rows++)
                {
                    GridCell cell = new GridCell(x, y);
                    gridMatrix[cols, rows] = cell;
                    y += GridSizeY;
                }

                x += GridSizeX;
                // Later columns restart at -SizeY rather than 0; with a 1×1 start this loop runs
                // once, so the reset is never read.
                y = -1 * SizeY;
            }

            deepthAjustment = Depth * -0.35f;
        }

        /// <summary>
        /// Only grows the grid and queues the element; it is not placed in any cell until Put is
        /// called.
        /// </summary>
        public void AddElement(MapElement mapElement)
        {


            //actualizar el tamaño de la grid para poder añadir el elemento en caso de que no quepa
            Vector2 size = mapElement.GetAbsoluteDimensions();
            // Growth uses the scene-node position, while Put places by MapPosition; the two have
            // to agree or elements can land outside every cell.
            Vector3 position = mapElement.SceneComponent.SceneNode.Position;

            // Checks against the origins of the first and last cells, not their far edges, so any
            // position past the last cell's origin triggers a growth attempt.
            if (position.X < gridMatrix[0, 0].X || // este es el X minimo en todas las Y
                position.Y < gridMatrix[0, 0].Y || // este es el Y minimo en todas las X
                position.X > gridMatrix[width - 1, height - 1].X ||  // este es el X maximo en todas las Y
                position.Y > gridMatrix[width - 1, height - 1].Y     // este es el Y maximo en todas las X
                )
            {
                createNewGridCell((int)position.X, (int)position.Y);
            }

            CandidateList.Add(mapElement);
        }

        /// <summary>
        /// Can be called only after every AddElement, since cells are not recreated later. Calling
        /// it twice adds every candidate a second time.
        /// </summary>
        public void Put()
        {
            // colocamos cada elemento de la lista de canditados en cada GridCell correspondiente
            for (int i = 0; i < CandidateList.Count; i++)
            {
                MapElement mapElement = CandidateList[i];
                Vector2 scale = mapElement.GetAbsoluteDimensions();
                Vector2 position = new Vector2(mapElement.MapPosition.x, mapElement.MapPosition.y);
                
                // Integer truncation of the bounds; e.g. position 100 with width 51 gives x = 74
                // and xMax = 125.
                int x = (int)(position.X - scale.X / 2);//esquina superior izquierda
                int xMax = (int)(position.X + scale.X / 2);//esquina superior derecha

                int y = (int)(position.Y - scale.Y / 2);//esquina inferior izquierda
                int yMax = (int)(position.Y + scale.Y / 2);//esquina inferior derecha

                for (int cols = 0; cols < width; cols++)
                {
                    for (int rows = 0; rows < height; rows++)
                    {
                        GridCell cell = gridMatrix[cols, rows];

                        if (collidesWith(cell, x, y, xMax, yMax))
                        {
                            cell.AddElement(mapElement);
                        }
                    }
                }
            }
        }

        public void Update(Vector3 cameraPosition)
        {
            // Skips all work while the camera stands still; the first call with a camera at the
            // origin does nothing.
            if (cameraPosition != lastCameraPosition)
            {
                #region Busqueda de las celdas de la cuadricula donde está la cámara
                // partimos de la esquina superior izquierda
                GridCell cell = gridMatrix[0, 0];
                int edgeX = cell.X;
                int edgeY = cell.Y;
                currentColumn = 0;
                currentRow = 0;
                
                // Advances while the camera lies beyond the running edge and records the index
                // before it. With cells at 0 and 800 and camera X = 900, the loop stops after two
                // steps with column 1.
                for (int cols = 1; cols <= width && cameraPosition.X > edgeX; cols++)
                {
                    currentColumn = cols - 1;
                    edgeX += GridSizeX;
                }

                //busqueda de la celda de las columnas en la que se encuentra la camara
                for (int rows = 1; rows <= height && cameraPosition.Y > edgeY; rows++)
                {
                    currentRow = rows - 1;
                    edgeY += GridSizeY;
                }
                #endregion

                #region ocultar todas las cuadrículas de la grid que no sean adyacentes
                // Hides every non-empty cell first, then checkAdjacencies re-activates only the
                // visible part, so the order of the two steps matters.
                for (int i = 0; i < width; i++)
                {
                    for (int j = 0; j < height; j++)
                    {
                        cell = gridMatrix[i, j];
                        if (!cell.IsEmpty)
                        {
                            cell.SetVisibility(false);
                        }
                    }
                }
                #endregion

                cell = gridMatrix[width - 1, height - 1];
                checkAdjacencies(cameraPosition);

                lastCameraPosition = cameraPosition;
            }
        }

        /// <summary>
        /// Metodo que genera una nueva cuadrícula en caso de que el objeto no quepa en la Grid actual
        /// Está pensado solo para tener un nivel de adyacencia; es decir que si estas posicionado a la izquierda no puedas ver un elemento que esté mas a la derecha de la colindante
        /// </summary>
        private void createNewGridCell(int newXPosition, int newYPosition)
        {
            if (newXPosition < 0 || newYPosition < 0)
            {
                // addCols counts the new columns from X and addRows the new rows from Y; e.g. X =
                // -1700 with a cell width of 800 gives addCols = 2.
                int addRows = Math.Abs(newYPosition / GridSizeY);//calculo necesario en caso de que la posiscion de la nueva celda este mas que 1 a la izquierda o arriba
                int addCols = Math.Abs(newXPosition / GridSizeX);//calculo necesario en caso de que la posiscion de la nueva celda este mas que 1 a la izquierda o arriba

                if (addCols == 0 && newXPosition < gridMatrix[0, 0].X)
                {
                    //Esta es la celda del comienzo y aun no hemos generado una a la izquierda de esta;
                    // hay que tener en cuenta que este metodo puede añadir celdas a la izquierda y arriba y ello puede suponer que no se ajuste el metodo para este caso
                    addCols = 1;
                }
                else if (newXPosition >= gridMatrix[0, 0].X)
                {
                    addCols = 0;
                }

                if (addRows == 0 && newYPosition < gridMatrix[0, 0].Y)
                {
                    addRows = 1;
                }
                else if (newYPosition >= gridMatrix[0, 0].Y)
                {
                    addRows = 0;
                }

                width += addCols;
                height += addRows;

                int x = gridMatrix[0, 0].X - GridSizeX * addCols;
                int y = gridMatrix[0, 0].Y - GridSizeY * addRows;

                // Old cells are copied and shifted by the number of prepended columns and rows;
                // every slot with no old cell gets a new one.
                GridCell[,] auxMatrix = (GridCell[,])gridMatrix.Clone();
                gridMatrix = new GridCell[width, height];

                for (int cols = 0; cols < width; cols++)
                {
                    for (int rows = 0; rows < height; rows++)
                    {
                        GridCell gridCell = null;
                        if (cols < addCols && rows < addRows)
                        {
                            gridCell = new GridCell(x, y);
                        }
                        else if (cols >= addCols)
                        {
                            if (rows >= addRows)
                            {
                                gridCell = auxMatrix[cols - addCols, rows - addRows];
                            }
                            else
                            {
                                gridCell = new GridCell(x, y);
                            }
                        }
                        else
                        {
                            gridCell = new GridCell(x, y);
                        }

                        gridMatrix[cols, rows] = gridCell;
                        y += GridSizeY;
                    }

                    x += GridSizeX;
                    // Each column restarts at the current origin Y; because the new matrix is
                    // assigned first, this reads the newly created cell.
                    y = this.gridMatrix[0, 0].Y;
                }
            }

            if (newXPosition > 0 || newYPosition > 0)
            {
                int addRows = Math.Abs(newYPosition / GridSizeY);
                int addCols = Math.Abs(newXPosition / GridSizeX);

                // Adds at most one column or row per call when the point lies just past the last
                // cell; otherwise the quotient from the division is kept as the count.
                if (addCols >= width && newXPosition < gridMatrix[width - 1, 0].X + GridSizeX)
                {
                    addCols = 1;
                }
                else if (newXPosition <= gridMatrix[width - 1, 0].X + GridSizeX)
                {
                    addCols = 0;
                }

                if (addRows >= height && newYPosition < gridMatrix[0, height - 1].Y + GridSizeY)
                {
                    addRows = 1;
                }
                else if (newYPosition <= gridMatrix[0, height - 1].Y + GridSizeY)
                {
                    addRows = 0;
                }

                width += addCols;
                height += addRows;

                // Old dimensions; cells at or beyond them are new, the rest are copied in place.
                int auxWidth = width - addCols;
                int auxHeight = height - addRows;

                int x = gridMatrix[0, 0].X;
                int y = gridMatrix[0, 0].Y;

                GridCell[,] auxMatrix = (GridCell[,])gridMatrix.Clone();
                gridMatrix = new GridCell[width, height];

                for (int cols = 0; cols < width; cols++)
                {
                    for (int rows = 0; rows < height; rows++)
                    {
                        GridCell gridCell = null;
                        if (cols >= auxWidth && rows >= auxHeight)
                        {
                            gridCell = new GridCell(x, y);
                        }
                        else if (cols < auxWidth)
                        {
                            if (rows < auxHeight)
                            {
                                gridCell = auxMatrix[cols, rows];
                            }
                            else
                            {
                                gridCell = new GridCell(x, y);
                            }
                        }
                        else
                        {
                            gridCell = new GridCell(x, y);
                        }

                        gridMatrix[cols, rows] = gridCell;
                        y += GridSizeY;
                    }

                    x += GridSizeX;
                    y = this.gridMatrix[0, 0].Y;
                }
            }
        }

        // en caso de colisión se devuelve cierto
        private bool collidesWith(GridCell gridCell, int x, int y, int maxX, int maxY)
        {
            bool collide = false;

            //esto es para comprobar que colisiona por la esquina superior izquierda
            if (x >= gridCell.X && x < gridCell.X + this.GridSizeX &&
                y >= gridCell.Y && y <= gridCell.Y + this.GridSizeY)
            {
                collide = true;
            }
            //esto para comprobar por la esquina inferior izquierda
            else if (x >= gridCell.X && x < gridCell.X + this.GridSizeX &&
                    maxY >= gridCell.Y && maxY <= gridCell.Y + this.GridSizeY)
            {
                collide = true;
            }
            //esto para comprobar por la esquina superior derecha
            else if (maxX >= gridCell.X && maxX < gridCell.X + this.GridSizeX &&
                    y >= gridCell.Y && y <= gridCell.Y + this.GridSizeY)
            {
                collide = true;
            }
            //esto para comprobar por la esquina inferior derecha
            else if (maxX >= gridCell.X && maxX < gridCell.X + this.GridSizeX &&
                    maxY >= gridCell.Y && maxY <= gridCell.Y + this.GridSizeY)
            {
                collide = true;
            }

            // Covers rectangles wider or taller than the cell, where no corner falls inside it.
            if (x <= gridCell.X && maxX >= gridCell.X + this.GridSizeX)
            {
                if ((y >= gridCell.Y && y <= gridCell.Y + this.GridSizeY) ||
                    (maxY >= gridCell.Y && maxY <= gridCell.Y + this.GridSizeY) ||
                    (y <= gridCell.Y && maxY >= gridCell.Y + this.GridSizeY))
                {
                    collide = true;
                }
            }
            else if (y <= gridCell.Y && maxY >= gridCell.Y + this.GridSizeY)
            {
                if ((x >= gridCell.X && x < gridCell.X + this.GridSizeX) ||
                    (maxX >= gridCell.X && maxX < gridCell.X + this.GridSizeX) ||
                    (x <= gridCell.X && maxX >= gridCell.X + this.GridSizeX))
                {
                    collide = true;
                }
            }

            return collide;
        }

        // chequea si los eletentos adyancentes están dentro de la futura
        // visibilidad de la cámara
        private void checkAdjacencies(Vector3 cameraPosition)
        {
            // inicializar apuntador de celdas adyancentes
            GridCell gridCell = null;

            //establecemos el rango de visibilidad de la cámara
            //en función de la profundidad de esta funcion
            //algo mas elevado que el g=grid cell y un poco mas ancho que el propio visor
            GridCell currentGridCell = gridMatrix[currentColumn, currentRow];
            
            // Half-width of the visible rectangle is a tenth of the cell plus lonE, a length taken
            // from camera height and field of view.
            int auxX = GridSizeX/10;
            int auxY = GridSizeY / 10;

            // Fov is in degrees, so both angles are converted to radians.
            double dist = (cameraPosition.Z - this.Depth) / Math.Cos(MathHelper.ToRadians(Engine.Instance.CameraManager.ActiveCamera.Fov / 2));
    
            double lonE = Math.Abs(dist * Math.Sin(MathHelper.ToRadians(Engine.Instance.CameraManager.ActiveCamera.Fov)));
            
            auxX += (int)lonE;
            auxY += (int)lonE;

            currentGridCell.SetVisibility(true, cameraPosition.X - auxX, cameraPosition.X + auxX, cameraPosition.Y - auxY, cameraPosition.Y + auxY);

            // la primera condición es para ver si la fila es mayor a 0, para poder acceder siempre a la posición superior
            // la segunda condición es para establecer el rango en el que la cámara puede ver los elementos de esa posición de la cuadricula
            if (currentRow > 0)
            {
                gridCell = gridMatrix[currentColumn, currentRow - 1];
                // A neighbour is checked only when the camera lies within the margin of the shared
                // edge, shifted by deepthAjustment.
                if (cameraPosition.Y <= (currentGridCell.Y + auxY + deepthAjustment))
                {
                    gridCell.SetVisibility(true, cameraPosition.X - auxX, cameraPosition.X + auxX, cameraPosition.Y - auxY, cameraPosition.Y + auxY);
                }
            }

            //seteamos la visibilidad de la parte inferior
            if (currentRow + 1 < height)
            {
                gridCell = gridMatrix[currentColumn, currentRow + 1];
                if (cameraPosition.Y >= (currentGridCell.Y - auxY + deepthAjustment))
                {
                    gridCell.SetVisibility(true, cameraPosition.X - auxX, cameraPosition.X + auxX, cameraPosition.Y - auxY, cameraPosition.Y + auxY);
                }
            }

            //seteamos la izquierda
            if (currentColumn > 0 && cameraPosition.X < (currentGridCell.X + auxX + deepthAjustment))
            {
                gridCell = gridMatrix[currentColumn - 1, currentRow];
                gridCell.SetVisibility(true, cameraPosition.X - auxX, cameraPosition.X + auxX, cameraPosition.Y - auxY, cameraPosition.Y + auxY);
            }

            //seteamos la derecha
            if (currentColumn + 1 < width && cameraPosition.X > (currentGridCell.X + auxX - deepthAjustment))
            {
                gridCell = gridMatrix[currentColumn + 1, currentRow];
                gridCell.SetVisibility(true, cameraPosition.X - auxX, cameraPosition.X + auxX, cameraPosition.Y - auxY, cameraPosition.Y + auxY);
            }

            //seteamos la izquierda superior
            if (currentColumn > 0 && currentRow > 0 &&
                cameraPosition.X < (currentGridCell.X + auxX - deepthAjustment) &&
                cameraPosition.Y < (currentGridCell.Y + auxY - deepthAjustment))
            {
                gridCell = gridMatrix[currentColumn - 1, currentRow - 1];
                gridCell.SetVisibility(true, cameraPosition.X - auxX, cameraPosition.X + auxX, cameraPosition.Y - auxY, cameraPosition.Y + auxY);
            }

            //seteamos la derecha inferior
            if (currentColumn + 1 < width && currentRow + 1 < height &&
                cameraPosition.X > (currentGridCell.X + auxX - deepthAjustment) &&
                cameraPosition.Y > (currentGridCell.Y + auxY - deepthAjustment))
            {
                gridCell = gridMatrix[currentColumn + 1, currentRow + 1];
                gridCell.SetVisibility(true, cameraPosition.X - auxX, cameraPosition.X + auxX, cameraPosition.Y - auxY, cameraPosition.Y + auxY);
            }

            //seteamos la izquierda especial
            if (currentColumn > 0 && currentRow + 1 < height &&
                cameraPosition.X > (currentGridCell.X - auxX + deepthAjustment) &&
                cameraPosition.Y > (currentGridCell.Y + auxY - deepthAjustment))
            {
                gridCell = gridMatrix[currentColumn - 1, currentRow + 1];
                gridCell.SetVisibility(true, cameraPosition.X - auxX, cameraPosition.X + auxX, cameraPosition.Y - auxY, cameraPosition.Y + auxY);
            }

            //seteamos la derecha especial
            if (currentColumn + 1 < width && currentRow > 0 &&
                cameraPosition.X > (currentGridCell.X + auxX - deepthAjustment) &&
                cameraPosition.Y < (currentGridCell.Y + auxY + deepthAjustment))
            {
                gridCell = gridMatrix[currentColumn + 1, currentRow - 1];
                gridCell.SetVisibility(true, cameraPosition.X - auxX, cameraPosition.X + auxX, cameraPosition.Y - auxY, cameraPosition.Y + auxY);
            }
        }
        #endregion
    }
}
