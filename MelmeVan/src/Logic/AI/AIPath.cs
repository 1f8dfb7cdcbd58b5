using System;
using System.Linq;
using Tomahawk;
using MelmeVan.Logic.Map.MapElements;
using Tomahawk.Runtime.Logic;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using MelmeVan.Logic.Map;
using MelmeVan.Logic.Pawns;

namespace MelmeVan.Logic.AI
{
    /// <summary>
    /// Moves an agent along a chain of waypoints linked by Next, as a straight line or a parabola,
    /// and exposes the current point through X and Y.
    /// </summary>
    public class AIPath : XComponent
    {
        /// <summary>
        /// Estados de la ruta de movimiento de los agentes
        /// </summary> 
        public enum AIPathState
        { Linear, Curve, Stop};

        private float x;
        private float y;
     
        private WayPointME currentWayPointME;
        private WayPointME lastWayPointME;
        public string InitialWayPoint = null;

        private MapElement.PositionStruct middlePosition;
        
        private float m=0;//pendiente de la recta
        private float n = 0;// eje de corte con la y de la recta

        private float a;// para curva
        private float b;//para curva
        private float c;//para curva

        private float xInternal = 0;
        private float yInternal = 0;

        private AIPathState currentState;

        private bool isEditorMode = false;

        #region Constructores
        public AIPath()
        { }
        #endregion

        #region Metodos

        #region Inicializacion de cada modo de la ruta
        private void initializeLinealMode()
        {
            // This value is overwritten further down.
            double angle = Math.Atan(m);

            float aX;
            float aY;
            float bX;
            float bY;

            //x0 y0 punto de inicio
            //x1 y1 punto fin
            aX = lastWayPointME.MapPosition.x;
            aY = lastWayPointME.MapPosition.y;

            //x1 y1 punto de destino
            bX = currentWayPointME.MapPosition.x;
            bY = currentWayPointME.MapPosition.y;

            if (bX - aX != 0)
            {
                m = (bY - aY) / (bX - aX);
            }
            else
            {
                // Vertical segment: slope is fixed at 1 and updateLinealMode keeps X at the start
                // X, so Y advances one unit per unit of xInternal.
                m = 1;
            }

            angle = Math.Atan(m);

            n = aY - m * aX;

            this.x = aX;
            this.y = aY;
            this.yInternal = this.y;
            xInternal = this.x;
        }

        private void initializeCurveMode()
        {
            float middlePositionX=0;

            if ((currentWayPointME.MapPosition.x > 0 && lastWayPointME.MapPosition.x < 0) ||
                (currentWayPointME.MapPosition.x < 0 && lastWayPointME.MapPosition.x > 0))
            {
                // Opposite signs: distance is the sum of magnitudes, e.g. -30 and 50 give 80; same
                // sign gives the plain difference.
                middlePositionX = Math.Abs(Math.Abs(currentWayPointME.MapPosition.x) + Math.Abs(lastWayPointME.MapPosition.x));
            }
            else
            {
                middlePositionX = Math.Abs(currentWayPointME.MapPosition.x - lastWayPointME.MapPosition.x);
            }
            
            if (currentWayPointME.MapPosition.x < lastWayPointME.MapPosition.x)
            {
                middlePositionX *= -1;
            }
            
            /// Calculo del punto medio de la curva
            middlePosition.x = middlePositionX/2;
            middlePosition.x += lastWayPointME.MapPosition.x;

            // The apex Y is the start Y plus the start waypoint's Height, placed halfway along X.
            middlePosition.y = lastWayPointME.Height + lastWayPointME.MapPosition.y;

            /// coofficientes de la parabola
            float auxAX = (float)Math.Pow(lastWayPointME.MapPosition.x, 2);
            float auxBX = lastWayPointME.MapPosition.x;
            float auxCY = lastWayPointME.MapPosition.y;

            float auxMidAX = (float)Math.Pow(middlePosition.x, 2);
            float auxMidBX = middlePosition.x;
            float auxMidCY = middlePosition.y;

            float auxDestAX = (float)Math.Pow(currentWayPointME.MapPosition.x, 2);
            float auxDestBX = currentWayPointME.MapPosition.x;
            float auxDestCY = currentWayPointME.MapPosition.y;

            // Solves the parabola through start, apex and end by eliminating b: the apex lies
            // halfway, so the start and apex X differ on every segment that is not vertical (a
            // vertical one is a straight line, see nextPoint).
            float determinant = 1;
            if (auxMidBX - auxBX != 0)
            {
                determinant = (auxDestBX - auxBX) / (auxMidBX - auxBX);
            }

            a = (auxDestCY - auxCY - determinant * (auxMidCY - auxCY)) /
                (auxDestAX - auxAX - determinant * (auxMidAX - auxAX));

            b = (auxMidCY - auxCY - a * (auxMidAX - auxAX)) / (auxMidBX - auxBX);

            c = auxCY - a * auxAX - b * auxBX;

            this.xInternal = lastWayPointME.MapPosition.x;
            this.yInternal = lastWayPointME.MapPosition.y;
            this.x = this.xInternal;
            this.y = this.yInternal;
        }

        private void initializeStopMode()
        {
            this.xInternal = currentWayPointME.MapPosition.x;
            this.yInternal = currentWayPointME.MapPosition.y;
            this.x = this.xInternal;
            this.y = this.yInternal;
        }
        #endregion

        /// <summary>
        /// Cambia el estado actual de la ruta
        /// </summary>
        public void ChangeState(AIPathState newState)
        {
            this.currentState = newState;

            switch (this.currentState)
            {
                case AIPathState.Linear:
                    initializeLinealMode();
                    break;
                case AIPathState.Curve:
                    initializeCurveMode();
                    break;
                case AIPathState.Stop:
                    initializeStopMode();
                    break;
            }
        }

        /// <summary>
        /// Establece cual es el siguiente puto de paso y la actualizacion correspondiente a este
        /// </summary>
        private void nextPoint()
        {
            // An empty Next with a missing element keeps the last waypoint as current and stops.
            if (currentWayPointME.Next != null)
            {
                lastWayPointME = currentWayPointME;
                var map = (Map.Map)XWorld.Instance.GetObject("Map");
                this.currentWayPointME = (WayPointME)map.GetMapElement(currentWayPointME.Next);
                if (this.currentWayPointME != null)
                {
                    
                    // The Height of the segment's start waypoint picks the mode: zero gives a
                    // straight line, anything else an arc; a vertical segment has no arc.
                    if (lastWayPointME.Height == 0 || lastWayPointME.MapPosition.x == currentWayPointME.MapPosition.x)
                    {
                        ChangeState(AIPathState.Linear);
                    }
                    else
                    {
                        ChangeState(AIPathState.Curve);
                    }
                }
                else 
                {
                    if (null == this.currentWayPointME)
                    {
                        this.currentWayPointME = lastWayPointME;
                    }
                    ChangeState(AIPathState.Stop);
                }
            }
            else
            {
                ChangeState(AIPathState.Stop);
            }
        }
     
        private void updateCurveMode(float elapsedTime)
        {
            float speed = this.lastWayPointME.Speed;

            // For curves the end Y passed in includes the apex offset, but this check compares X
            // only.
            bool changeUpdateMode = changeUpdateModeToPoint(currentWayPointME.MapPosition.x, currentWayPointME.MapPosition.y + middlePosition.y);

            if (changeUpdateMode)
            {
                nextPoint();
                return;
            }
           
            //pozx,pos1x y pos0x signs
            if (lastWayPointME.MapPosition.x < currentWayPointME.MapPosition.x)
            {
                xInternal += speed * elapsedTime;
            }
            else
            {
                xInternal -= speed * elapsedTime;
            }

            float xPowered = (float)Math.Pow(this.xInternal, 2);
            yInternal = a * xPowered + b * xInternal + c;

            // Vertical segments pin X; xInternal then only drives Y.
            if (lastWayPointME.MapPosition.x == currentWayPointME.MapPosition.x)
            {
                this.x = lastWayPointME.MapPosition.x;
            }
            else
            {
                this.x = xInternal;
            }
          
            this.y = yInternal;
        }

        private void updateLinealMode(float elapsedTime)
        {
            float speed = this.lastWayPointME.Speed;

            bool changeUpdateMode = changeUpdateModeToPoint(currentWayPointME.MapPosition.x, currentWayPointME.MapPosition.y);

            if (changeUpdateMode)
            {
                nextPoint();
                return;
            }

            // posx, pos1x y posx0 signs
            if (lastWayPointME.MapPosition.x < currentWayPointME.MapPosition.x)
            {
                xInternal += speed * elapsedTime;
            }
            else if (lastWayPointME.MapPosition.x > currentWayPointME.MapPosition.x)
            {
                xInternal -= speed * elapsedTime;
            }
            else
            {
                // pozy, pos1y y posxy signs
                if (lastWayPointME.MapPosition.y < currentWayPointME.MapPosition.y)
                {
                    xInternal += speed * elapsedTime;
                }
                else
                {
                    xInternal -= speed * elapsedTime;
                }
            }

            yInternal = m * xInternal + n;

            if (lastWayPointME.MapPosition.x == currentWayPointME.MapPosition.x)
            {
                this.x = lastWayPointME.MapPosition.x;
            }
            else
            {
                this.x = xInternal;
            }
          
            this.y = yInternal;
        }
        
        private void updateStopMode(float elpasedTime)
        {

            if (lastWayPointME!=null) // NO EN TODOS LOS CASOS LO SERÁ
            {
                this.x = lastWayPointME.MapPosition.x;
                this.y = lastWayPointME.MapPosition.y;

                // Only in editor mode a stopped path with a Next reloads from InitialWayPoint.
                if (lastWayPointME.Next != null && lastWayPointME.Next != "" && isEditorMode)
                {
                    LoadAndRun();
                }
            }
        }
        #region Propiedades
        public float X
        {
            get { return this.x; }
        }
        
        public float Y
        {
            get { return this.y; }
        }

        /// <summary>
        /// Velocidad actual del personaje que está haciendo uso de esta ruta
        /// </summary>
        public float Speed
        {
            get 
            {
                if (lastWayPointME != null)
                {
                    return lastWayPointME.Speed;
                }
                else
                {
                    return 0;
                }
            }
        }
        /// <summary>
        /// Devuelve cierto cuando la ruta está terminada
        /// </summary>
        public bool IsStop
        {
            get { return this.currentState == AIPathState.Stop; }
        }
        #endregion

      
        /// <summary>
        /// Método que comprueba si es posible cambiar el modo de actualización de la ruta en función de los últimos valores
        /// internos del eje X y su relación con la X del punto actual
        /// </summary>
        private bool changeUpdateModeToPoint(float destinyX, float destinyY)
        {
            bool result = false;

            float clampedX = 0;
            bool xNotValid = false;

            // Si lo que hay valido con el valor del punto de destino actual o con el valor del punto de orignen actual hay que compronar que no se pasa de destino
            clampedX = MathHelper.Clamp(this.xInternal, Math.Min(destinyX, this.lastWayPointME.MapPosition.x), Math.Max(destinyX, this.lastWayPointME.MapPosition.x));
            if (clampedX == destinyX || clampedX == this.lastWayPointME.MapPosition.x)
            {
                if (this.x != clampedX)
                {
                    xNotValid = true;
                }
            }

            // A vertical segment pins X, so its end is found on Y.
            if (destinyX == this.lastWayPointME.MapPosition.x)
            {
                xNotValid = this.y != MathHelper.Clamp(this.y, Math.Min(destinyY, this.lastWayPointME.MapPosition.y), Math.Max(destinyY, this.lastWayPointME.MapPosition.y));
            }

            if (xNotValid)
            {
                result = true;
            }

            return result;
        }

        private void OnUpdateWayPoint(WayPointME wayPoint)
        {

        }
        #region Metodos del XComponent

        protected override void OnInitialize()
        {
            base.OnInitialize();

            LoadAndRun();
            this.UpdateRequired = true;
        }

        /// <summary>
        /// Starts at InitialWayPoint; with no name or a missing element it enters editor mode and
        /// OnUpdate retries every frame.
        /// </summary>
        public void LoadAndRun()
        {
            if (InitialWayPoint != null)
            {
                this.UpdateRequired = true;
                var map = (Map.Map)XWorld.Instance.GetObject("Map");

                this.lastWayPointME = null;
                this.currentWayPointME = (WayPointME)map.GetMapElement(InitialWayPoint);

                if (currentWayPointME != null)
                {
                    // lastWayPointME is null here, so nextPoint moves to the first step before any
                    // update reads it.
                    nextPoint();
                    isEditorMode = false;
                }
                else
                {
                    isEditorMode = true;
                }
            }
            else
            {
                isEditorMode = true;
            }
        }

        public void SuscribeEvent()
        { }

        protected override void OnUpdate(float elapsedTime)
        {
            base.OnUpdate(elapsedTime);

            if (!this.isEditorMode)
            {
                switch (currentState)
                {
                    case AIPathState.Linear:
                        updateLinealMode(elapsedTime);
                        break;
                    case AIPathState.Curve:
                        updateCurveMode(elapsedTime);
                        break;
                    case AIPathState.Stop :
                        updateStopMode(elapsedTime);
                        break;
                }
            }
            else
            {
                LoadAndRun();
            }
        }
        #endregion
        #endregion

    }
}
