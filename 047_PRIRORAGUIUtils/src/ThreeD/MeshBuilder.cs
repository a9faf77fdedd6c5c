/*
 * Extension methods that build WPF 3D geometry by appending positions and triangle indices to a
 * MeshGeometry3D. AddTriangle is the basic step: AddRectangle, AddCylinder, AddTopHalfSphere and
 * AddLineSegment call it for every face, so each of their triangles gets three new positions and
 * no vertex is shared. AddSmoothCone writes each ring point once and indexes it from neighbouring
 * triangles. Both paths read Positions.Count before appending, so calls can be combined on one
 * mesh in any order. AddTextLabelReplacing instead overwrites a GeometryModel3D's geometry and
 * material with a textured quad that shows text.
 */
namespace PRIRORA.GUIUtils.ThreeD
{
  using System;
  using System.Windows;
  using System.Windows.Controls;
  using System.Windows.Documents;
  using System.Windows.Media;
  using System.Windows.Media.Media3D;

  public static class MeshBuilder
  {
    /// <summary>
    /// Keeps the direction and sets the length; (3,4,0) with length 10 gives scale 2 and (6,8,0). A
    /// zero-length vector divides by zero and gives non-finite components.
    /// </summary>
    private static Vector3D WithLength(this Vector3D vector, double length)
    {
      double scale = length / vector.Length;
      return new Vector3D(vector.X * scale, vector.Y * scale, vector.Z * scale);
    }

    public static void AddTriangle(this MeshGeometry3D mesh, Point3D vertexA, Point3D vertexB, Point3D vertexC)
    {
      // Taken before the adds so the indices point at the three new positions; a mesh holding 6
      // positions gets indices 6, 7, 8.
      int firstIndex = mesh.Positions.Count;
      mesh.Positions.Add(vertexA);
      mesh.Positions.Add(vertexB);
      mesh.Positions.Add(vertexC);
      mesh.TriangleIndices.Add(firstIndex);
      mesh.TriangleIndices.Add(firstIndex + 1);
      mesh.TriangleIndices.Add(firstIndex + 2);
    }

    public static void AddRectangle(this MeshGeometry3D mesh, Point3D vertexA, Point3D vertexB, Point3D vertexC, Point3D vertexD)
    {
      // Splits the quad along the A–C diagonal with the same winding in both halves, so the four
      // corners must be given in order around the edge.
      mesh.AddTriangle(vertexA, vertexB, vertexC);
      mesh.AddTriangle(vertexC, vertexD, vertexA);
    }

    public static void AddCylinder(this MeshGeometry3D mesh, Point3D endCentre, Vector3D axis, double radius, int? numSides = null, bool addEndCap1 = false, bool addEndCap2 = false, double startAngle = 0.0, double endAngle = Math.PI * 2.0, double? radius2 = null)
    {
      // Default is 256 sides per unit radius for a full turn, scaled by the arc; radius 0.5 gives
      // 128, or 64 for a half turn. Truncation means a radius below 1/256 gives 0 sides, and no
      // loop below runs.
      numSides = numSides ?? (int)(radius * 256.0 * (endAngle - startAngle) / (Math.PI * 2.0));
      // With no second radius both ends match; otherwise the far end uses radius2 and the tube
      // tapers.
      if (radius2 == null) { radius2 = radius; }

      Vector3D dir1;
      // generate two arbitary orthogonal directions to vector 'axis'
      // dot product is commutative so x.y+y.z = 0
      if (axis.Z < -0.01 || axis.Z > 0.01)
      {
        // Dot product with the axis is Z·X + Z·Y + Z·(−X−Y) = 0; axis (0,0,1) gives (1,1,0). This
        // branch needs Z away from zero or the vector would vanish.
        dir1 = new Vector3D(axis.Z, axis.Z, -axis.X - axis.Y);
      }
      else
      {
        // Dot product is X·(−Y−Z) + Y·X + Z·X = 0; axis (1,0,0) gives (0,1,1).
        dir1 = new Vector3D(-axis.Y - axis.Z, axis.X, axis.X);
      }
      // then cross product gives third orthogonal direction
      Vector3D dir2 = Vector3D.CrossProduct(dir1, axis);

      // normalise vector lengths
      //  and scale by tube radius
      dir1 *= radius / dir1.Length;
      // dir1 and dir2 now have length radius and span the circle at the start end.
      dir2 *= radius / dir2.Length;
      // The same two directions rescaled to radius2 for the ring at endCentre + axis.
      Vector3D dir1Top = dir1 * (radius2.Value / radius);
      Vector3D dir3 = dir2 * (radius2.Value / radius);

      // define points
      double stepSize = (endAngle - startAngle) / (int)numSides;

      if (addEndCap1)
      {
        // The angle advances once per side, so each triangle's p2 equals the next one's p1; both
        // are still added as separate positions.
        for (double angle = startAngle, side = 0; side < numSides; side++)
        {
          Point3D p1 = endCentre + (Math.Cos(angle) * dir1) + (Math.Sin(angle) * dir2);
          angle += stepSize;
          Point3D p2 = endCentre + (Math.Cos(angle) * dir1) + (Math.Sin(angle) * dir2);
          mesh.AddTriangle(endCentre, p1, p2);
        }
      }

      if (addEndCap2)
      {
        // The second cap sits at the far end of the axis.
        Point3D topCentre = endCentre + axis;
        for (double angle = startAngle, side = 0; side < numSides; side++)
        {
          Point3D p1 = topCentre + (Math.Cos(angle) * dir1Top) + (Math.Sin(angle) * dir3);
          angle += stepSize;
          Point3D p2 = topCentre + (Math.Cos(angle) * dir1Top) + (Math.Sin(angle) * dir3);
          // p2 and p1 are swapped compared with the first cap, so this fan faces the opposite way.
          mesh.AddTriangle(topCentre, p2, p1);
        }
      }

      // Each step spans one angular slice: p1 and p3 on the base ring, p2 and p4 on the far ring,
      // joined by two triangles.
      for (double angle = startAngle, side = 0; side < numSides; side++)
      {
        double cos = Math.Cos(angle);
        double sin = Math.Sin(angle);
        Point3D p1 = endCentre + (cos * dir1) + (sin * dir2);
        Point3D p2 = endCentre + (cos * dir1Top) + (sin * dir3) + axis;
        angle += stepSize;
        cos = Math.Cos(angle);
        sin = Math.Sin(angle);
        Point3D p3 = endCentre + (cos * dir1) + (sin * dir2);
        Point3D p4 = endCentre + (cos * dir1Top) + (sin * dir3) + axis;
        mesh.AddTriangle(p1, p2, p3);
        mesh.AddTriangle(p3, p2, p4);
      }
    }

    public static void AddTopHalfSphere(this MeshGeometry3D mesh, Point3D centre, double radius, int? numPhi = null, int? numTheta = null, double startTheta = 0.0, double endTheta = Math.PI * 2.0)
    {
      // Defaults: 128 rings per unit radius, and 256 slices per unit radius per full turn, scaled
      // by the theta range.
      numPhi = numPhi ?? (int)(radius * 128.0);
      numTheta = numTheta ?? (int)(radius * 256.0 * ((endTheta - startTheta) / (Math.PI * 2.0)));
      // Used as the polar step: after numPhi steps the angle reaches π/2, so numPhi 4 makes rings
      // at 0, π/8, π/4, 3π/8 and π/2.
      double startPhi = Math.PI / (numPhi.Value * 2);

      double stepSize = (endTheta - startTheta) / numTheta.Value;
      double z1 = 0.0;
      // z1 is the polar angle from +Y; y is the ring height and x the ring radius. Starting at 0
      // puts the first ring at the pole (height radius, ring radius 0), and the last ring lies on
      // the equator, giving a dome above centre.
      double y1 = radius * Math.Cos(z1);
      double x1 = radius * Math.Sin(z1);

      for (int phiItem = 0; phiItem < numPhi; phiItem++)
      {
        double z2 = z1 + startPhi;
        double y2 = radius * Math.Cos(z2);
        double x2 = radius * Math.Sin(z2);

        double theta = startTheta;
        // Ring points rotate around the Y axis through centre, in the XZ plane.
        Point3D p1 = new Point3D(centre.X + (x1 * Math.Cos(theta)), centre.Y + y1, centre.Z + (x1 * Math.Sin(theta)));
        Point3D p2 = new Point3D(centre.X + (x2 * Math.Cos(theta)), centre.Y + y2, centre.Z + (x2 * Math.Sin(theta)));
        for (int thetaItem = 0; thetaItem < numTheta; thetaItem++)
        {
          double theta2 = theta + stepSize;

          Point3D p3 = new Point3D(centre.X + (x1 * Math.Cos(theta2)), centre.Y + y1, centre.Z + (x1 * Math.Sin(theta2)));
          Point3D p4 = new Point3D(centre.X + (x2 * Math.Cos(theta2)), centre.Y + y2, centre.Z + (x2 * Math.Sin(theta2)));

          // direction of normal is anti-clockwise from viewpoint
          mesh.AddTriangle(p1, p4, p2);
          mesh.AddTriangle(p1, p3, p4);

          // The right edge of this quad becomes the left edge of the next, so each ring point is
          // computed once per slice.
          theta = theta2;
          p1 = p3;
          p2 = p4;
        }

        z1 = z2;
        y1 = y2;
        x1 = x2;
      }
    }

    public static void AddSmoothCone(this MeshGeometry3D mesh, Point3D endCentre, Vector3D axis, double radius1, double radius2, int? numSides = null, bool addEndCap1 = false, bool addEndCap2 = false)
    {
      // Default uses the larger end radius: 256 sides per unit, so radius 0.25 gives 64.
      numSides = numSides ?? (int)(Math.Max(radius1, radius2) * 256.0);

      Vector3D dir1;
      // generate two arbitary orthogonal directions to vector 'axis'
      // dot product is commutative so x.y+y.z = 0
      if (axis.Z < -0.01 || axis.Z > 0.01)
      {
        dir1 = new Vector3D(axis.Z, axis.Z, -axis.X - axis.Y);
      }
      else
      {
        dir1 = new Vector3D(-axis.Y - axis.Z, axis.X, axis.X);
      }

      // then cross product gives third orthogonal direction
      Vector3D dir2 = Vector3D.CrossProduct(dir1, axis);

      // normalise vector lengths
      //  and scale by cone circle radius at each end
      Vector3D e2, f2;
      // Vector3D is a struct, so these are independent copies, later scaled to radius2 for the far
      // ring while dir1 and dir2 take radius1.
      e2 = dir1;
      f2 = dir2;
      dir1 *= radius1 / dir1.Length;
      dir2 *= radius1 / dir2.Length;
      e2 *= radius2 / e2.Length;
      f2 *= radius2 / f2.Length;

      int firstIndex;
      int previousIndex;
      // define points
      double stepSize = (Math.PI * 2.0) / (double)numSides.Value;
      if (addEndCap1)
      {
        // Centre at firstIndex, then numSides ring points. With 4 sides and firstIndex 10, the fan
        // is (10,14,11), (10,11,12), (10,12,13), (10,13,14): starting previousIndex at the last
        // ring point closes the loop.
        firstIndex = mesh.Positions.Count;
        mesh.Positions.Add(endCentre);
        double phi = 0.0;
        for (int i = 0; i < numSides; i++)
        {
          mesh.Positions.Add(endCentre + (Math.Cos(phi) * dir1) + (Math.Sin(phi) * dir2));
          phi += stepSize;
        }

        previousIndex = mesh.Positions.Count - 1;
        int nextIndex = firstIndex + 1;
        for (int i = 0; i < numSides; i++)
        {
          mesh.TriangleIndices.Add(firstIndex);
          mesh.TriangleIndices.Add(previousIndex);
          mesh.TriangleIndices.Add(nextIndex);
          previousIndex = nextIndex++;
        }
      }

      if (addEndCap2)
      {
        firstIndex = mesh.Positions.Count;
        Point3D topCentre = endCentre + axis;
        mesh.Positions.Add(topCentre);
        double phi = 0.0;
        for (int i = 0; i < numSides; i++)
        {
          mesh.Positions.Add(topCentre + (Math.Cos(phi) * e2) + (Math.Sin(phi) * f2));
          phi += stepSize;
        }

        previousIndex = mesh.Positions.Count - 1;
        int nextIndex = firstIndex + 1;
        for (int i = 0; i < numSides; i++)
        {
          mesh.TriangleIndices.Add(firstIndex);
          // Index order is the reverse of the first cap, so this fan faces the other way.
          mesh.TriangleIndices.Add(nextIndex);
          mesh.TriangleIndices.Add(previousIndex);
          previousIndex = nextIndex++;
        }
      }

      // Side positions are interleaved: lower ring at firstIndex + 2i, upper at firstIndex + 2i +
      // 1.
      firstIndex = mesh.Positions.Count;
      double angle = 0.0;
      for (int i = 0; i < numSides; i++)
      {
        Point3D lower = endCentre + (Math.Cos(angle) * dir1) + (Math.Sin(angle) * dir2);
        mesh.Positions.Add(lower);

        Point3D upper = endCentre + axis + (Math.Cos(angle) * e2) + (Math.Sin(angle) * f2);
        mesh.Positions.Add(upper);

        angle += stepSize;
      }

      // Starting from the last column joins it to the first and closes the seam without
      // duplicating it. With 3 sides from 0: (4,5,1),(4,1,0), then (0,1,3),(0,3,2), then
      // (2,3,5),(2,5,4).
      previousIndex = mesh.Positions.Count - 2;
      int previousUpper = previousIndex + 1;
      int lowerIndex = firstIndex;
      int upperIndex = lowerIndex + 1;
      for (int i = 0; i < numSides; i++)
      {
        mesh.TriangleIndices.Add(previousIndex);
        mesh.TriangleIndices.Add(previousUpper);
        mesh.TriangleIndices.Add(upperIndex);

        mesh.TriangleIndices.Add(previousIndex);
        mesh.TriangleIndices.Add(upperIndex);
        mesh.TriangleIndices.Add(lowerIndex);

        previousIndex = lowerIndex;
        lowerIndex += 2;
        previousUpper = upperIndex;
        upperIndex += 2;
      }
    }

    public static void AddLineSegment(this MeshGeometry3D mesh, Point3D point1, Point3D point2, Vector3D up, double thickness = 0.01)
    {
      Vector3D direction = point2 - point1;

      // make axis vectors that extend one way from the line and are perpendicular to it
      Vector3D dir2 = up.WithLength(thickness / 2.0);
      // up must not be parallel to the segment, or this cross product is zero and WithLength
      // divides by zero.
      Vector3D dir3 = Vector3D.CrossProduct(direction, dir2);
      dir3 = dir3.WithLength(thickness / 2.0);

      // corners of the line at one end
      Point3D p1 = point1 + dir2 + dir3;
      Point3D p2 = point1 - dir2 + dir3;
      Point3D p3 = point1 + dir2 - dir3;
      Point3D p4 = point1 - dir2 - dir3;

      // corners of the line at other end
      Point3D p5 = point2 + dir2 + dir3;
      Point3D p6 = point2 - dir2 + dir3;
      Point3D p7 = point2 + dir2 - dir3;
      Point3D p8 = point2 - dir2 - dir3;

      // make polygons for each side of the line
      mesh.AddTriangle(p1, p2, p6);
      mesh.AddTriangle(p1, p6, p5);
      mesh.AddTriangle(p1, p5, p7);
      mesh.AddTriangle(p1, p7, p3);
      mesh.AddTriangle(p3, p7, p8);
      mesh.AddTriangle(p3, p8, p4);
      mesh.AddTriangle(p4, p8, p6);
      mesh.AddTriangle(p4, p6, p2);
      mesh.AddTriangle(p1, p3, p4);
      mesh.AddTriangle(p1, p4, p2);
      mesh.AddTriangle(p5, p6, p8);
      mesh.AddTriangle(p5, p8, p7);
    }

    public static void AddTextLabelReplacing(this GeometryModel3D model, string text, string fontFamily, FontWeight fontWeight, Brush textColor, bool doubleSided, double height, Point3D centre, Vector3D over, Vector3D up)
    {
      // The text is drawn by a TextBlock through a VisualBrush, so it becomes the quad's texture.
      DiffuseMaterial labelMaterial = new DiffuseMaterial()
      {
        Brush =
        new VisualBrush(new TextBlock(new Run(text)) { Foreground = textColor, FontFamily = new FontFamily(fontFamily), FontWeight = fontWeight }),
      };
      // Width is estimated as one height per character; "Hello" at height 0.1 gives 0.5.
      double width = text.Length * height;

      // p00 is bottom-left, p01 top-left, p11 bottom-right and p10 top-right, relative to the over
      // and up vectors.
      Point3D p00 = centre - (width / 2.0 * over) - (height / 2.0 * up);
      Point3D p01 = p00 + (up * 1.0 * height);
      Point3D p11 = p00 + (over * width);
      Point3D p10 = p00 + (up * 1.0 * height) + (over * width);
      MeshGeometry3D labelGeometry = new MeshGeometry3D()
      {
        Positions = new Point3DCollection() { p00, p01, p11, p10 },
      };
      if (doubleSided)
      {
        // A second copy of the corners lets the back face carry its own mirrored texture
        // coordinates.
        labelGeometry.Positions.Add(p00);
        labelGeometry.Positions.Add(p01);
        labelGeometry.Positions.Add(p11);
        labelGeometry.Positions.Add(p10);
      }

      labelGeometry.TriangleIndices.Add(0);
      labelGeometry.TriangleIndices.Add(3);
      labelGeometry.TriangleIndices.Add(1);

      labelGeometry.TriangleIndices.Add(0);
      labelGeometry.TriangleIndices.Add(2);
      labelGeometry.TriangleIndices.Add(3);

      if (doubleSided)
      {
        // Winding is reversed compared with the front pair, so these triangles face the other way.
        labelGeometry.TriangleIndices.Add(4);
        labelGeometry.TriangleIndices.Add(5);
        labelGeometry.TriangleIndices.Add(7);

        labelGeometry.TriangleIndices.Add(4);
        labelGeometry.TriangleIndices.Add(7);
        labelGeometry.TriangleIndices.Add(6);
      }

      // V is 1 at the bottom because image coordinates run downward, which keeps the text upright.
      labelGeometry.TextureCoordinates.Add(new Point(0, 1));
      labelGeometry.TextureCoordinates.Add(new Point(0, 0));
      labelGeometry.TextureCoordinates.Add(new Point(1, 1));
      labelGeometry.TextureCoordinates.Add(new Point(1, 0));
      if (doubleSided)
      {
        // U is swapped on the back copy so the text reads left to right from behind.
        labelGeometry.TextureCoordinates.Add(new Point(1, 1));
        labelGeometry.TextureCoordinates.Add(new Point(1, 0));
        labelGeometry.TextureCoordinates.Add(new Point(0, 1));
        labelGeometry.TextureCoordinates.Add(new Point(0, 0));
      }

      model.Geometry = labelGeometry;
      model.Material = labelMaterial;
    }
  }
}
