using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using PRIRORA.DisplayUtils;

namespace PRIRORA.WpfCustomControls.PlotManipulation
{
   /// <summary>
   /// Extension methods for use
   /// </summary>
   public static class Extensions
   {
      /// <summary>
      /// Unit length along the up-right diagonal, so a drag of (1, -1) projects to sqrt(2), not 2.
      /// </summary>
      private static readonly Vector InclineDirection = new Vector(1, -1) / Math.Sqrt(2); // duplicate from Travel class, since can't get there from here
      private static readonly Vector HorizontalDirection = new Vector(1, 0); // duplicate from Travel class, since can't get there from here
      /// <summary>
      /// Screen y grows downward, so the negative y direction makes an upward drag project to a
      /// positive value.
      /// </summary>
      private static readonly Vector VerticalDirection = new Vector(0, -1); // duplicate from Travel class, since can't get there from here

      /// <summary>
      /// Projects the drag vector onto the unit direction for the given travel and scales the
      /// result. Example: vector (10, -4) with Horizontal and the default scale 0.5 gives 10 * 0.5
      /// = 5. Vector.Multiply here is the dot product.
      /// </summary>
      public static double ToScalar(this Vector vector, Travel travel, double projectionScale = 0.5)
      {
         switch (travel)
         {
            case Travel.Horizontal:
               return Vector.Multiply(vector, HorizontalDirection) * projectionScale;
            case Travel.Vertical:
               return Vector.Multiply(vector, VerticalDirection) * projectionScale;
            case Travel.Incline:
               return Vector.Multiply(vector, InclineDirection) * projectionScale;
            // An unknown travel yields no change instead of throwing, unlike the other overloads
            // here.
            default:
               return 0;
         }
      }

      /// <summary>
      /// Returns the signed angle in degrees from start to end, as Vector.AngleBetween measures it.
      /// </summary>
      public static double ToAngularDelta(this Vector end, Vector start)
      {
         return Vector.AngleBetween(start, end);
      }

      // negating the y value makes it so that up increases, down decreases instead of Windows default, but this behavior doesn't apply on orientation = horizontal, right-to-left text.
      public static double ToScalar(this Vector vector, Orientation orientation)
      {
         switch (orientation)
         {
            case Orientation.Horizontal:
               return vector.X;
            case Orientation.Vertical:
               return -vector.Y;
            default:
               throw new ArgumentOutOfRangeException();
         }
      }

      /// <summary>
      /// Incline keeps both components; the diagonal projection happens later in ToScalar.
      /// </summary>
      public static Vector Constrain(this DragDeltaEventArgs dragDelta, Travel travel)
      {
         switch (travel)
         {
            case Travel.Horizontal:
               return new Vector(dragDelta.HorizontalChange, 0);
            case Travel.Vertical:
               return new Vector(0, dragDelta.VerticalChange);
            case Travel.Incline:
               return new Vector(dragDelta.HorizontalChange, dragDelta.VerticalChange);
            default:
               throw new ArgumentOutOfRangeException();
         }
      }

      public static Vector Constrain(this DragDeltaEventArgs dragDelta, Orientation orientation)
      {
         switch (orientation)
         {
            case Orientation.Horizontal:
               return new Vector(dragDelta.HorizontalChange, 0);
            case Orientation.Vertical:
               return new Vector(0, dragDelta.VerticalChange);
            default:
               throw new ArgumentOutOfRangeException();
         }
      }

      /// <summary>
      /// True if change in vector horizontal and vertical are acceptable in axis context instead of precisely zero.
      /// This allows for the fact that the some graphs are presented upside down, and that for hardware y pixels, 0 is at the top of the panel instead of at the bottom. So
      /// for that reason sometimes one scale is positive, and the other is zero, e.g., 5,-0
      /// </summary>
      /// <param name="positionDelta"></param>
      /// <param name="travel"></param>
      /// <returns></returns>
      public static bool AnyChangeInPosition(this Vector positionDelta, Travel travel)
      {
         switch (travel)
         {
            case Travel.Incline:
               // For Incline this compares X with Y, so a drag where both components are equal,
               // including (0, 0), reports no change.
               return !positionDelta.X.Equals(positionDelta.Y);
            case Travel.Horizontal:
               return !positionDelta.X.Equals(0);
            case Travel.Vertical:
               return !positionDelta.Y.Equals(0);
            default:
               throw new ArgumentOutOfRangeException();
         }
      }
   }
}
