using System;



using Microsoft.Xna.Framework;

using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.GamerServices;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;


namespace AUX_LIBRARY
    {
        /// <summary>
        /// Static math, rendering and input helpers. The constructor sets up no state, so every
        /// member is used through the class.
        /// </summary>
        public class AuxLibrary
            {
                public AuxLibrary()
                    {

                    }

                //return the rotation matrix that render the object centered in p, is going to face o. The vector up is the world up
			
                public static Matrix RotateToFace(Vector3 O, Vector3 P, Vector3 U)
                    {
                        // diff must not be parallel to U. If it is, rota1 has zero length and
                        // normalizing it gives NaN components.
                        Vector3 diff = O - P;
                        Vector3 rota1 = Vector3.Cross(U, diff);
                        Vector3.Normalize(ref rota1,out rota1);

                        // newUp is the direction to O projected onto the plane perpendicular to U.
                        // The result therefore only turns around U, and any height difference
                        // between O and P is ignored.
                        Vector3 newUp = Vector3.Cross(rota1, U);
                        Vector3.Normalize(ref newUp, out newUp);

                        // rota3 comes out parallel to U, and equals U when U has unit length.
                        Vector3 rota3 = Vector3.Cross(newUp, rota1);


                        // Rows are right = rota1, up = rota3 and backward = newUp, so the object's
                        // local +Z axis points toward O. The translation row stays zero, so the
                        // object's position is added separately.
                        return new Matrix(rota1.X, rota1.Y, rota1.Z, 0, rota3.X, rota3.Y, rota3.Z, 0, newUp.X, newUp.Y, newUp.Z, 0, 0, 0, 0, 1);

                    }

                /// <summary>
                /// Maps -1..1 to 0..1 per axis: 0.5 * -1 + 0.5 = 0 and 0.5 * 1 + 0.5 = 1. The
                /// offsets sit in M14, M24 and M34, not in the M41..M43 row that Vector3.Transform
                /// reads as translation. The bias therefore applies when the matrix multiplies a
                /// column vector.
                /// </summary>
                public static Matrix scaleAndBiasMatrix = new Matrix( 0.5f,0,0,0.5f,
                                                          0,0.5f,0,0.5f,
                                                          0,0,0.5f,0.5f,
                                                          0,0,0,1);

                /// <summary>
                /// This method checks to see if the computer running the
                /// game currently supports a DepthStencil mode that uses
                /// a stencil buffer. It throws an applicationexception
                /// if no stencil buffer is available.
                /// </summary>
                /// <returns>The DepthStencil mode of the game</returns>
                public static DepthFormat SelectStencilMode()
                    {

                        // get current display mode
                        GraphicsAdapter graphicsAdapter = GraphicsAdapter.DefaultAdapter;
                        // Candidate depth formats are checked against the desktop's current
                        // format, used as both the adapter and the render target format.
                        SurfaceFormat currentFormat = graphicsAdapter.CurrentDisplayMode.Format;
                        // Formats are tried in this order and the first supported one wins.
                        // Reordering the checks changes which format is chosen when several are
                        // supported.
                        if (graphicsAdapter.CheckDepthStencilMatch(DeviceType.Hardware, currentFormat, currentFormat, DepthFormat.Depth24Stencil8))
                            {
                                return DepthFormat.Depth24Stencil8;
                            }
                        if (graphicsAdapter.CheckDepthStencilMatch(DeviceType.Hardware, currentFormat, currentFormat, DepthFormat.Depth24Stencil8Single))
                            {
                                return DepthFormat.Depth24Stencil8Single;
                            }
                        if (graphicsAdapter.CheckDepthStencilMatch(DeviceType.Hardware, currentFormat, currentFormat, DepthFormat.Depth24Stencil4))
                            {
                                return DepthFormat.Depth24Stencil4;
                            }
                        if (graphicsAdapter.CheckDepthStencilMatch(DeviceType.Hardware, currentFormat, currentFormat, DepthFormat.Depth15Stencil1))
                            {
                                return DepthFormat.Depth15Stencil1;
                            }
                        //a stencil buffer was not available for the display format given
                        throw new ApplicationException("Could Not Find Stencil Buffer for Default Adapter");
                    }

                /// <summary>
                /// restituisce lo spazio sicuro entro il quale sono sicuro che venga visualizzato il contenuto.
                /// l'area occupa la percentuale indicata della larghezza e dell'altezza dello schermo, centrata
                /// </summary>
                public static Rectangle GetTitleSafeArea(ref GraphicsDeviceManager graphics, float percent)
                    {
                        // Same as the Viewport overload, using the device's current viewport.
                        return GetTitleSafeArea(graphics.GraphicsDevice.Viewport, percent);
                    }

                public static Rectangle GetTitleSafeArea(Viewport viewport, float percent)
                    {
                        // The result is relative to the viewport origin, because viewport.X and
                        // viewport.Y are overwritten below rather than added to.
                        Rectangle area = new Rectangle(viewport.X, viewport.Y,
                                                       viewport.Width, viewport.Height);

                        // Example: percent 0.8 gives a margin of 0.1, so a 1280x720 viewport
                        // yields X=128, Y=72, Width=1024, Height=576. A percent above 1 makes the
                        // margin negative.
                        float marginPercentage = (1f - percent) / 2;

                        area.X = (int)(marginPercentage * area.Width);
                        area.Y = (int)(marginPercentage * area.Height);

                        area.Width = (int)(percent * area.Width);
                        area.Height = (int)(percent * area.Height);

                        return area;
                    }

                /// <summary>
                /// dall'angolo compreso tra -2pi e 2pi restituisce uno compreso tra -pi e pi
                /// </summary>
                /// <param name="radians">angolo in radianti</param>
                public static float WrapAngle(float radians)
                    {
                        // Both loops repeat, so any finite angle is wrapped, not only those within
                        // ±2π. Example: 4 becomes 4 - 2π ≈ -2.28. Exactly -π and π are returned
                        // unchanged.
                        while (radians < -MathHelper.Pi)
                            {
                                radians += MathHelper.TwoPi;
                            }
                        while (radians > MathHelper.Pi)
                            {
                                radians -= MathHelper.TwoPi;
                            }
                        return radians;
                    }

                //controlla che il punto sia interno al rettangolo, se è interno resituisce true, altrimenti false
                public static bool PointIsInsideRectangle(Vector2 point, ref Rectangle rectangle)
                    {
                        // All four edges count as inside. A point at X + Width passes here, while
                        // Rectangle.Contains excludes the right and bottom edges.
                        if (point.X >= rectangle.X && point.X <= rectangle.Width + rectangle.X && point.Y >= rectangle.Y && point.Y <= rectangle.Height + rectangle.Y)
                                return true;
                        return false;
                    }

                //restituisce la parte intera del float
                public static int IntegerPart(float f)
                    {

                        // The cast truncates toward zero: -2.7 gives -2, not -3.
                        return (int)f;
                    }

                //restituisce la parte decimale del float
                public static float DecimalPart(float f)
                    {
                        // The result keeps the sign of f: -2.7 gives about -0.7.
                        return f - (int)f;
                    }

                //restituisce il valore intero del numero arrotondato all'intero più vicino
                public static int Round(float f)
                    {
                        // Floor is used instead of a cast so that halves round up for negatives
                        // too: -2.5 gives -2 and 2.5 gives 3.
                        int s = (int)Math.Floor(f);
                        float z = f - s;
                        if (z >= 0.5)
                            {
                                s++;
                            }
                        return s;
                    }
                //arrotonda per eccesso
                public static int RoundToNextInteger(float f)
                    {
                        // Truncates, then adds one only for a positive fraction, which matches a
                        // ceiling for both signs. Examples: 2.1 gives 3, 2.0 gives 2, and -2.7
                        // gives -2.
                        int s = (int)f;
                        float z = f - s;
                        if (z > 0)
                            {
                                s = s + 1;
                            }
                        return s;
                    }


                public static bool SpheresIntersection(ref BoundingSphere sphere1, ref BoundingSphere sphere2)
                    {
                        float distances2;
                        // Squared distance is compared with the squared radius sum, which avoids a
                        // square root. Spheres that only touch still count as intersecting.
                        Vector3.DistanceSquared(ref sphere1.Center, ref sphere2.Center,out distances2);
                        float sumRadius = sphere1.Radius + sphere2.Radius;
                        sumRadius *= sumRadius;
                        if (distances2 <= sumRadius)
                            return true;
                        return false;
                    }

                /// <summary>
                /// esegue l'interpolazione lineare tra sphere1 e sphere2 con amount compreso tra 0 e 1
                /// l'indice result rappresenta la sfera risultante
                /// </summary>
                public static void LerpSpheres(ref BoundingSphere sphere1, ref BoundingSphere sphere2, float amount, out BoundingSphere result)
                    {
                        // amount is not clamped. 0 gives sphere1, 1 gives sphere2, and values
                        // outside 0..1 extrapolate both the center and the radius.
                        Vector3.Lerp(ref sphere1.Center, ref sphere2.Center, amount, out result.Center);
                        result.Radius = MathHelper.Lerp(sphere1.Radius, sphere2.Radius, amount);
                    }

                /// <summary>
                /// Verifica che il giocatore non stia premendo alcun tasto del gamepad e che non stia solleticando le analogiche
                /// </summary>
                public static bool GamepadIsAtRest(PlayerIndex playerIndex)
                    {
                        // A disconnected pad reports everything released and zero, so it counts as
                        // at rest.
                        GamePadState padState = GamePad.GetState(playerIndex);
                        // Sticks and triggers are compared against exact zero, so any value that
                        // survives GetState's default dead zone counts as input.
                        if (padState.Buttons.A == ButtonState.Released && padState.Buttons.B == ButtonState.Released && padState.Buttons.Back == ButtonState.Released && padState.Buttons.LeftShoulder == ButtonState.Released
                            && padState.Buttons.LeftStick == ButtonState.Released && padState.Buttons.RightShoulder == ButtonState.Released && padState.Buttons.RightStick == ButtonState.Released && padState.Buttons.Start == ButtonState.Released
                            && padState.Buttons.X == ButtonState.Released && padState.Buttons.Y == ButtonState.Released
                           && padState.DPad.Down == ButtonState.Released && padState.DPad.Left == ButtonState.Released && padState.DPad.Right == ButtonState.Released && padState.DPad.Up == ButtonState.Released
                           && padState.ThumbSticks.Left.Length() == 0 && padState.ThumbSticks.Right.Length() == 0 && padState.Triggers.Left == 0 && padState.Triggers.Right == 0)
                                {
                                    return true;
                                }
                        return false;
                    }

            }
    }
