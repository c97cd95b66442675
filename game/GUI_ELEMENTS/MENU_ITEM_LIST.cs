using Microsoft.Xna.Framework;

using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Audio;

using System.Collections.Generic;
namespace GUI_ELEMENTS
{
    /// <summary>
    /// struttura dati che contiene i menu item del gioco e il modo con il quale vengono gestiti dal gioco e
    /// dall'utente
    /// </summary>
    public class MENU_ITEM_LIST
    {
        #region variables
        public string listName;
        // ogni lista ha una lista di menu item elements
        public List<MENU_ITEM> elements;
        //posizione attuale
        Vector2 position;
        Vector2 animationReferencePosition;
        //nuova posizione verso la quale spostarsi
        Vector2 newPosition;
        //velocità di traslazione per il movimento della lista degli elementi del menu.
        float translationSpeed;
        //rettangolo di collimazione per il rendering della lista di elementi di menu
        public Rectangle boundingRectangle;

        AnimationModes animationMode;
        //gestisce il modo di spostarsi tra gli elementi della lista
        public SelectionModes itemSelectionMode = SelectionModes.LEFT_RIGHT;
        // elemento attualmente selezionato nella lista
        public int selectedItemIndex = 0;
        // elemento dell'ultima selezione effettuata nella lista
        public int lastItemSelected = -1;
        // indice dell'elemento scelto nella lista
        public int choosenItemIndex = -1;
        // tempo minimo prima di spostare la selezione nella lista di elementi
        public float minTimeBeforeUpdateSelection;
        // tempo passato dall'ultimo spostamento nella lista di elementi
        public float elapsedTimeSinceLastUpdate = 0;
        #endregion
        #region public methods

        /// <summary>
        /// costruttore base che setta alcuni valori di default della lista
        /// </summary>
        public MENU_ITEM_LIST()
        {
            position = new Vector2(0);
            newPosition = position;

            elements = new List<MENU_ITEM>();

            selectedItemIndex = 0;
            lastItemSelected = -1;
            elapsedTimeSinceLastUpdate = 0;
            minTimeBeforeUpdateSelection = 100;
            choosenItemIndex = -1;
            // NONE means UpdatePosition does no scrolling; 10 stays the smooth-move speed until
            // SetPosition replaces it.
            SetAnimation(AnimationModes.NONE, position, 10);
        }
        /// <summary>
        /// permette di settare l'animation reference position reference position per sposatamenti di tipo SCROLL
        /// e la velocità di animazione
        /// </summary>
        /// <param name="animation"></param>
        /// <param name="animation_reference_position"></param>
        /// <param name="animation_speed"></param>
        public void SetAnimation(AnimationModes animation, Vector2 animation_reference_position, float animation_speed)
        {
            this.animationMode = animation;
            this.animationReferencePosition = animation_reference_position;
            this.translationSpeed = animation_speed;
        }
        /// <summary>
        /// permette di settare la posizione della lista di elementi in modo immediato o no
        /// </summary>
        /// <param name="desiredPosition"></param>
        /// <param name="translation_mode"></param>
        public void SetPosition(Vector2 desiredPosition, TranslationModes translation_mode)
        {
            // The speed of 1 matters only for moves that are not immediate.
            SetPosition(ref desiredPosition, translation_mode, 1);
        }
        /// <summary>
        /// permette di settare la posizione della lista di elementi in modo immediato o no 
        /// </summary>
        /// <param name="desiredPosition"></param>
        /// <param name="translation_mode"></param>
        /// <param name="translation_speed"></param>
        public void SetPosition(ref Vector2 desiredPosition, TranslationModes translation_mode, float translation_speed)
        {
            // An immediate move also drops any pending target; a smooth move only sets the target
            // and speed and leaves the motion to UpdatePosition.
            if (translation_mode == TranslationModes.IMMEDIATE)
            {
                position = desiredPosition;
                newPosition = position;
            }
            else
            {
                newPosition = desiredPosition;
                translationSpeed = translation_speed;
            }
            // The bounding rectangle follows position first, then every item is shifted so the
            // first item sits at position.
            TranslateBoundingRectangle();
            TranslateRectangles();
        }
        #endregion

        #region private methods
        /// <summary>
        /// metodo che sposta tutti i rettangoli di collimazione degli elementi nella lista con la traslazione 
        /// della lista contenitore 
        /// </summary>
        private void TranslateRectangles()
        {
            int differenceBetweenListAndItem_X = 0;
            int differenceBetweenListAndItem_Y = 0;
            if (elements.Count > 0)
            {
                // The offset comes from the first item only; e.g. position (100,50) with the first
                // item at (20,30) moves every item and its text by (80,20), keeping their spacing.
                // With no items nothing moves.
                differenceBetweenListAndItem_X = (int)position.X - elements[0].destinationRectangle.X;
                differenceBetweenListAndItem_Y = (int)position.Y - elements[0].destinationRectangle.Y;
            }
            for (int i = 0; i < elements.Count; i++)
            {
                elements[i].destinationRectangle.X += differenceBetweenListAndItem_X;
                elements[i].destinationRectangle.Y += differenceBetweenListAndItem_Y;
                elements[i].textRelativePosition.X += differenceBetweenListAndItem_X;
                elements[i].textRelativePosition.Y += differenceBetweenListAndItem_Y;
            }
        }
        #endregion

        #region public methods  
        /// <summary>
        /// aggiorna la posizione della lista di elementi del menu.
        /// </summary>
        /// <param name="timeDelta"></param>
        public void UpdatePosition(float timeDelta)
        {
            switch (animationMode)
            {
                // SCROLL recomputes the target on every update so the selected item heads toward
                // animationReferencePosition.
                case AnimationModes.SCROLL:
                    MoveToCenterSelectedItem(this.animationReferencePosition, TranslationModes.SMOOTH, translationSpeed);
                    break;
                default:
                    break;
            }
            if (position != newPosition)
            {
                // Each update covers the fraction translationSpeed*timeDelta of the remaining gap,
                // so motion slows near the target; e.g. speed 10 at 0.016 s covers 16%. A fraction
                // above 1 passes the target.
                Vector2.Lerp(ref position, ref newPosition, translationSpeed * timeDelta, out position);
            }
            TranslateBoundingRectangle();
            TranslateRectangles();
        }
        /// <summary>
        /// centra nella viewport la lista di elementi del menu
        /// </summary>
        /// <param name="viewport"></param>
        public void CenterInViewport(Viewport viewport)
        {
            // The size needs the items' current rectangles, so this runs before the position is
            // computed.
            ComputeBoundingRectangle();
            Vector2 desiredPosition = new Vector2();
            // E.g. an 800-wide viewport and a 300-wide list give X = 400 - 150 = 250.
            desiredPosition.X = viewport.Width / 2 - boundingRectangle.Width / 2;
            desiredPosition.Y = viewport.Height / 2 - boundingRectangle.Height / 2;
            SetPosition(ref desiredPosition, TranslationModes.IMMEDIATE, 10);
        }
        /// <summary>
        /// Moves the list so the selected item's center lands on desiredCenter. This relies on
        /// boundingRectangle.X and Y matching position and on selectedItemIndex being a valid
        /// index. E.g. list at (100,0), selected center (160,20), target (400,300): the list goes
        /// to (340,280).
        /// </summary>
        public void MoveToCenterSelectedItem(Vector2 desiredCenter, TranslationModes translation_mode, float translation_speed)
        {
            Vector2 selectedItemCenter = new Vector2();
            selectedItemCenter.X = elements[selectedItemIndex].destinationRectangle.X + elements[selectedItemIndex].destinationRectangle.Width / 2;
            selectedItemCenter.Y = elements[selectedItemIndex].destinationRectangle.Y + elements[selectedItemIndex].destinationRectangle.Height / 2;
            Vector2 translationToCenter = new Vector2(boundingRectangle.X, boundingRectangle.Y) - selectedItemCenter;
            desiredCenter = desiredCenter + translationToCenter;
            SetPosition(ref desiredCenter, translation_mode, translation_speed);
        }
        /// <summary>
        /// crea il rettangolo di collimazione per ogni lista di elementi del menu
        /// </summary>
        public void ComputeBoundingRectangle()
        {
            // Starts from the widest possible range so the first item sets every bound. E.g. items
            // (10,20,50x30) and (70,10,40x40) give (10,10,100x40). With no items X and Y stay at
            // int.MaxValue.
            boundingRectangle = new Rectangle(int.MaxValue, int.MaxValue, int.MinValue, int.MinValue);
            {
                int right;
                int bottom;
                for (int i = 0; i < elements.Count; i++)
                {
                    //boundingRectangle.X--> minimoX
                    //boundinRectangle.Y --> minimoY
                    //boundinRectangle.width --> massimoX
                    //boundingRectangle.Height --> massimoY
                    if (elements[i].destinationRectangle.X < boundingRectangle.X)
                    {
                        boundingRectangle.X = elements[i].destinationRectangle.X;
                    }
                    if (elements[i].destinationRectangle.Y < boundingRectangle.Y)
                    {
                        boundingRectangle.Y = elements[i].destinationRectangle.Y;
                    }
                    right = (elements[i].destinationRectangle.X + elements[i].destinationRectangle.Width);

                    if (right > boundingRectangle.Width)
                    {
                        boundingRectangle.Width = right;
                    }
                    bottom = (elements[i].destinationRectangle.Y + elements[i].destinationRectangle.Height);

                    if (bottom > boundingRectangle.Height)
                    {
                        boundingRectangle.Height = bottom;
                    }
                }
                //boundingRectangle.Width e Height --> dimensioni della lista
                boundingRectangle.Width -= boundingRectangle.X;
                boundingRectangle.Height -= boundingRectangle.Y;
            }
        }
        /// <summary>
        /// trasla la posizione del menu nella lista di collimazione.
        /// </summary>
        public void TranslateBoundingRectangle()
        {
            // Only the origin follows position; width and height change only in
            // ComputeBoundingRectangle.
            boundingRectangle.X = (int)position.X;
            boundingRectangle.Y = (int)position.Y;
        }
        /// <summary>
        /// ritorna il centro della lista di elementi del menu
        /// </summary>
        /// <returns></returns>
        public Vector2 GetCenter()
        {
            // Half the list size, relative to the list origin rather than in screen coordinates;
            // odd sizes round down.
            return new Vector2(boundingRectangle.Width / 2, boundingRectangle.Height / 2);
        }
        #endregion
    }
}
