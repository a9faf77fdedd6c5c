/*
 * Builds the front and rear grille meshes and the front lettering mesh of a 3D model by overriding
 * build hooks of the AmbiMic base class, and copies a brush onto one material. Each Build method
 * creates a new MeshGeometry3D, attaches it to a model part and then fills it. Both grille methods
 * read the same shared fields (queryInitialized, captionLength, handlerInstance) and pass angle
 * ranges that are each half a turn and, between the two methods, cover the full turn. That gives
 * the two grilles the same axis and size on opposite sides. The lettering is a fixed table of
 * vertices and triangles, and the logo brush reaches the model only when UpdateClient runs.
 */
using System;
using System.Windows;
using System.Windows.Media;
using System.Windows.Media.Media3D;
using PRIRORA.GUIUtils.ThreeD;

namespace PRIRORA.WpfCustomControls.Ambisonics
{
    public partial class PriroraAmbiMic : AmbiMic
    {
        /// <summary>
        /// Wrapper over the PriroraLogoBrushProperty dependency property. Reads and writes go
        /// through GetValue/SetValue rather than a field, so bindings, styles and animations on the
        /// property take effect. The getter casts the stored value, so only a Brush or null can be
        /// read back.
        /// </summary>
        public Brush PriroraLogoBrush
        {
            get => (Brush)GetValue(PriroraLogoBrushProperty);
            set => SetValue(PriroraLogoBrushProperty, value);
        }

        /// <summary>
        /// Copies the current PriroraLogoBrush onto the material of filterPosition. This happens
        /// only when that material is a DiffuseMaterial; for any other material type, or when
        /// Material is null, the pattern match fails and nothing changes.
        /// </summary>
        private void UpdateClient()
        {
            if (filterPosition.Material is DiffuseMaterial material)
            {
                // Replaces the brush on the existing material instance rather than assigning a new
                // material, so anything else holding this material sees the change too.
                material.Brush = PriroraLogoBrush;
            }
        }

        /// <summary>
        /// Adds no geometry here; the extra build step is handed entirely to IncreaseResource.
        /// </summary>
        protected override void BuildExtras()
        {
            IncreaseResource();
        }

        /// <summary>
        /// Builds the front half of the grille as an open half-cylinder topped by a partial sphere,
        /// using the same axis, radius and segment values as BuildRearGrille.
        /// </summary>
        protected override void BuildFrontGrille()
        {
            MeshGeometry3D meshGeometry3D = new MeshGeometry3D();
            // The empty mesh is attached before it is filled. Because the same instance is then
            // mutated, FrontGrille shows the finished shape.
            FrontGrille.Geometry = meshGeometry3D;

            // Example: with queryInitialized = h, the axis runs from the origin to (0, h, 0). The
            // angle range -π/2 to π/2 spans π radians, half a turn. BuildRearGrille passes π/2 to
            // 1.5π for the other half. Both caps are disabled (false, false), so the side stays
            // open.
            MeshBuilder.AddCylinder(meshGeometry3D, new Point3D(0, 0, 0), new Vector3D(0, queryInitialized, 0), captionLength, handlerInstance, false, false, -Math.PI / 2, Math.PI / 2);
            // Centred at (0, queryInitialized, 0), the top end of the cylinder axis, with the same
            // captionLength and handlerInstance. The sphere edge therefore meets the cylinder's
            // top rim. The 40 is passed as a nullable int; its angle range π/2 to 1.5π is the one
            // BuildRearGrille gives its sphere swapped with its cylinder.
            MeshBuilder.AddTopHalfSphere(meshGeometry3D, new Point3D(0, queryInitialized, 0), captionLength, (int?)40, handlerInstance, Math.PI / 2, Math.PI * 1.5);
        }

        /// <summary>
        /// Builds the lettering on the front as a hard-coded triangle mesh of 35 vertices and 66
        /// triangles. No normals or texture coordinates are supplied, so WPF derives the normals
        /// from the triangles.
        /// </summary>
        protected override void BuildFrontLetter()
        {
            MeshGeometry3D meshGeometry3D = new MeshGeometry3D();
            // Attached first and filled afterwards, as in the grille methods.
            FrontLetter.Geometry = meshGeometry3D;

            // Every vertex sits on one of two x planes, -0.0740064 or 0.00323106, so the shape is
            // a flat outline given depth along x. The outline spans about -0.278 to -0.221 in y
            // and -0.013 to 0.018 in z. Vertices are referred to by their position in this list
            // (this one is index 0), so inserting or removing a point shifts every index used
            // below.
            meshGeometry3D.Positions.Add(new Point3D(0.00323106, -0.22274, -0.0109972));
            meshGeometry3D.Positions.Add(new Point3D(-0.0740064, -0.226815, 0.0180899));
            meshGeometry3D.Positions.Add(new Point3D(-0.0740064, -0.226066, -0.00228906));
            meshGeometry3D.Positions.Add(new Point3D(0.00323106, -0.226815, 0.0180899));
            meshGeometry3D.Positions.Add(new Point3D(-0.0740064, -0.225463, 0.017778));
            meshGeometry3D.Positions.Add(new Point3D(0.00323106, -0.225463, 0.017778));
            meshGeometry3D.Positions.Add(new Point3D(-0.0740064, -0.22407, 0.017674));
            meshGeometry3D.Positions.Add(new Point3D(0.00323106, -0.22407, 0.017674));
            meshGeometry3D.Positions.Add(new Point3D(-0.0740064, -0.222656, 0.017778));
            meshGeometry3D.Positions.Add(new Point3D(0.00323106, -0.222656, 0.017778));
            meshGeometry3D.Positions.Add(new Point3D(-0.0740064, -0.220909, 0.0180899));
            meshGeometry3D.Positions.Add(new Point3D(0.00323106, -0.220909, 0.0180899));
            meshGeometry3D.Positions.Add(new Point3D(-0.0740064, -0.221324, -0.012943));
            meshGeometry3D.Positions.Add(new Point3D(-0.0740064, -0.27797, -0.0132687));
            meshGeometry3D.Positions.Add(new Point3D(0.00323106, -0.27797, -0.0132687));
            meshGeometry3D.Positions.Add(new Point3D(-0.0740064, -0.277596, -0.010711));
            meshGeometry3D.Positions.Add(new Point3D(0.00323106, -0.277596, -0.0107109));
            meshGeometry3D.Positions.Add(new Point3D(-0.0740064, -0.277471, -0.00786207));
            meshGeometry3D.Positions.Add(new Point3D(0.00323106, -0.277471, -0.00786205));
            meshGeometry3D.Positions.Add(new Point3D(-0.0740064, -0.277596, -0.00453489));
            meshGeometry3D.Positions.Add(new Point3D(0.00323106, -0.277596, -0.00453487));
            meshGeometry3D.Positions.Add(new Point3D(-0.0740064, -0.27797, -0.00187315));
            meshGeometry3D.Positions.Add(new Point3D(0.00323106, -0.27797, -0.00187314));
            meshGeometry3D.Positions.Add(new Point3D(-0.0740064, -0.24761, -0.00298065));
            meshGeometry3D.Positions.Add(new Point3D(0.00323106, -0.248076, -0.00265273));
            meshGeometry3D.Positions.Add(new Point3D(-0.0740064, -0.250604, 0.016759));
            meshGeometry3D.Positions.Add(new Point3D(0.00323106, -0.250604, 0.016759));
            meshGeometry3D.Positions.Add(new Point3D(-0.0740064, -0.248982, 0.0164471));
            meshGeometry3D.Positions.Add(new Point3D(0.00323106, -0.248982, 0.0164471));
            meshGeometry3D.Positions.Add(new Point3D(-0.0740064, -0.247776, 0.0163431));
            meshGeometry3D.Positions.Add(new Point3D(0.00323106, -0.247776, 0.0163431));
            meshGeometry3D.Positions.Add(new Point3D(-0.0740064, -0.246424, 0.0164471));
            meshGeometry3D.Positions.Add(new Point3D(0.00323106, -0.246424, 0.0164471));
            meshGeometry3D.Positions.Add(new Point3D(-0.0740064, -0.245031, 0.016759));
            meshGeometry3D.Positions.Add(new Point3D(0.00323106, -0.245031, 0.016759));
            // Each group of three indices is one triangle, giving 198 indices and 66 triangles in
            // all. The order within a triple sets the winding, and WPF treats a counter-clockwise
            // triple as the front face. Swapping two indices of a triple therefore turns that face
            // away from the camera, where it is not drawn unless a BackMaterial is set.
            meshGeometry3D.TriangleIndices.Add(0);
            meshGeometry3D.TriangleIndices.Add(1);
            meshGeometry3D.TriangleIndices.Add(2);
            meshGeometry3D.TriangleIndices.Add(1);
            meshGeometry3D.TriangleIndices.Add(0);
            meshGeometry3D.TriangleIndices.Add(3);
            meshGeometry3D.TriangleIndices.Add(12);
            meshGeometry3D.TriangleIndices.Add(11);
            meshGeometry3D.TriangleIndices.Add(0);
            meshGeometry3D.TriangleIndices.Add(0);
            meshGeometry3D.TriangleIndices.Add(13);
            meshGeometry3D.TriangleIndices.Add(12);
            meshGeometry3D.TriangleIndices.Add(13);
            meshGeometry3D.TriangleIndices.Add(0);
            meshGeometry3D.TriangleIndices.Add(14);
            meshGeometry3D.TriangleIndices.Add(2);
            meshGeometry3D.TriangleIndices.Add(24);
            meshGeometry3D.TriangleIndices.Add(0);
            meshGeometry3D.TriangleIndices.Add(11);
            meshGeometry3D.TriangleIndices.Add(9);
            meshGeometry3D.TriangleIndices.Add(0);
            meshGeometry3D.TriangleIndices.Add(3);
            meshGeometry3D.TriangleIndices.Add(0);
            meshGeometry3D.TriangleIndices.Add(5);
            meshGeometry3D.TriangleIndices.Add(9);
            meshGeometry3D.TriangleIndices.Add(7);
            meshGeometry3D.TriangleIndices.Add(0);
            meshGeometry3D.TriangleIndices.Add(5);
            meshGeometry3D.TriangleIndices.Add(0);
            meshGeometry3D.TriangleIndices.Add(7);
            meshGeometry3D.TriangleIndices.Add(14);
            meshGeometry3D.TriangleIndices.Add(0);
            meshGeometry3D.TriangleIndices.Add(16);
            meshGeometry3D.TriangleIndices.Add(0);
            meshGeometry3D.TriangleIndices.Add(24);
            meshGeometry3D.TriangleIndices.Add(16);
            meshGeometry3D.TriangleIndices.Add(14);
            meshGeometry3D.TriangleIndices.Add(15);
            meshGeometry3D.TriangleIndices.Add(13);
            meshGeometry3D.TriangleIndices.Add(12);
            meshGeometry3D.TriangleIndices.Add(13);
            meshGeometry3D.TriangleIndices.Add(15);
            meshGeometry3D.TriangleIndices.Add(15);
            meshGeometry3D.TriangleIndices.Add(14);
            meshGeometry3D.TriangleIndices.Add(16);
            meshGeometry3D.TriangleIndices.Add(16);
            meshGeometry3D.TriangleIndices.Add(17);
            meshGeometry3D.TriangleIndices.Add(15);
            meshGeometry3D.TriangleIndices.Add(17);
            meshGeometry3D.TriangleIndices.Add(16);
            meshGeometry3D.TriangleIndices.Add(18);
            meshGeometry3D.TriangleIndices.Add(16);
            meshGeometry3D.TriangleIndices.Add(24);
            meshGeometry3D.TriangleIndices.Add(18);
            meshGeometry3D.TriangleIndices.Add(23);
            meshGeometry3D.TriangleIndices.Add(12);
            meshGeometry3D.TriangleIndices.Add(15);
            meshGeometry3D.TriangleIndices.Add(23);
            meshGeometry3D.TriangleIndices.Add(15);
            meshGeometry3D.TriangleIndices.Add(17);
            meshGeometry3D.TriangleIndices.Add(18);
            meshGeometry3D.TriangleIndices.Add(19);
            meshGeometry3D.TriangleIndices.Add(17);
            meshGeometry3D.TriangleIndices.Add(23);
            meshGeometry3D.TriangleIndices.Add(17);
            meshGeometry3D.TriangleIndices.Add(19);
            meshGeometry3D.TriangleIndices.Add(19);
            meshGeometry3D.TriangleIndices.Add(18);
            meshGeometry3D.TriangleIndices.Add(20);
            meshGeometry3D.TriangleIndices.Add(18);
            meshGeometry3D.TriangleIndices.Add(24);
            meshGeometry3D.TriangleIndices.Add(20);
            meshGeometry3D.TriangleIndices.Add(20);
            meshGeometry3D.TriangleIndices.Add(21);
            meshGeometry3D.TriangleIndices.Add(19);
            meshGeometry3D.TriangleIndices.Add(19);
            meshGeometry3D.TriangleIndices.Add(21);
            meshGeometry3D.TriangleIndices.Add(23);
            meshGeometry3D.TriangleIndices.Add(21);
            meshGeometry3D.TriangleIndices.Add(20);
            meshGeometry3D.TriangleIndices.Add(22);
            meshGeometry3D.TriangleIndices.Add(22);
            meshGeometry3D.TriangleIndices.Add(20);
            meshGeometry3D.TriangleIndices.Add(24);
            meshGeometry3D.TriangleIndices.Add(22);
            meshGeometry3D.TriangleIndices.Add(23);
            meshGeometry3D.TriangleIndices.Add(21);
            meshGeometry3D.TriangleIndices.Add(23);
            meshGeometry3D.TriangleIndices.Add(22);
            meshGeometry3D.TriangleIndices.Add(24);
            meshGeometry3D.TriangleIndices.Add(24);
            meshGeometry3D.TriangleIndices.Add(25);
            meshGeometry3D.TriangleIndices.Add(23);
            // These triangles tie vertices 23, 24, 33 and 34, one from each x plane, together with
            // the run 25 to 34 that the following triangles fan across. Changing any of these
            // numbers alters the mesh's connectivity even if the positions stay the same.
            meshGeometry3D.TriangleIndices.Add(34);
            meshGeometry3D.TriangleIndices.Add(23);
            meshGeometry3D.TriangleIndices.Add(33);
            meshGeometry3D.TriangleIndices.Add(23);
            meshGeometry3D.TriangleIndices.Add(34);
            meshGeometry3D.TriangleIndices.Add(24);
            meshGeometry3D.TriangleIndices.Add(24);
            meshGeometry3D.TriangleIndices.Add(2);
            meshGeometry3D.TriangleIndices.Add(23);
            meshGeometry3D.TriangleIndices.Add(23);
            meshGeometry3D.TriangleIndices.Add(25);
            meshGeometry3D.TriangleIndices.Add(27);
            meshGeometry3D.TriangleIndices.Add(31);
            meshGeometry3D.TriangleIndices.Add(33);
            meshGeometry3D.TriangleIndices.Add(23);
            meshGeometry3D.TriangleIndices.Add(29);
            meshGeometry3D.TriangleIndices.Add(31);
            meshGeometry3D.TriangleIndices.Add(23);
            meshGeometry3D.TriangleIndices.Add(23);
            meshGeometry3D.TriangleIndices.Add(27);
            meshGeometry3D.TriangleIndices.Add(29);
            meshGeometry3D.TriangleIndices.Add(23);
            meshGeometry3D.TriangleIndices.Add(2);
            meshGeometry3D.TriangleIndices.Add(12);
            meshGeometry3D.TriangleIndices.Add(33);
            meshGeometry3D.TriangleIndices.Add(32);
            meshGeometry3D.TriangleIndices.Add(34);
            meshGeometry3D.TriangleIndices.Add(34);
            meshGeometry3D.TriangleIndices.Add(32);
            meshGeometry3D.TriangleIndices.Add(24);
            meshGeometry3D.TriangleIndices.Add(32);
            meshGeometry3D.TriangleIndices.Add(33);
            meshGeometry3D.TriangleIndices.Add(31);
            meshGeometry3D.TriangleIndices.Add(30);
            meshGeometry3D.TriangleIndices.Add(31);
            meshGeometry3D.TriangleIndices.Add(29);
            meshGeometry3D.TriangleIndices.Add(31);
            meshGeometry3D.TriangleIndices.Add(30);
            meshGeometry3D.TriangleIndices.Add(32);
            meshGeometry3D.TriangleIndices.Add(28);
            meshGeometry3D.TriangleIndices.Add(29);
            meshGeometry3D.TriangleIndices.Add(27);
            meshGeometry3D.TriangleIndices.Add(29);
            meshGeometry3D.TriangleIndices.Add(28);
            meshGeometry3D.TriangleIndices.Add(30);
            meshGeometry3D.TriangleIndices.Add(32);
            meshGeometry3D.TriangleIndices.Add(30);
            meshGeometry3D.TriangleIndices.Add(24);
            meshGeometry3D.TriangleIndices.Add(28);
            meshGeometry3D.TriangleIndices.Add(24);
            meshGeometry3D.TriangleIndices.Add(30);
            meshGeometry3D.TriangleIndices.Add(25);
            meshGeometry3D.TriangleIndices.Add(24);
            meshGeometry3D.TriangleIndices.Add(26);
            meshGeometry3D.TriangleIndices.Add(26);
            meshGeometry3D.TriangleIndices.Add(24);
            meshGeometry3D.TriangleIndices.Add(28);
            meshGeometry3D.TriangleIndices.Add(27);
            meshGeometry3D.TriangleIndices.Add(26);
            meshGeometry3D.TriangleIndices.Add(28);
            meshGeometry3D.TriangleIndices.Add(26);
            meshGeometry3D.TriangleIndices.Add(27);
            meshGeometry3D.TriangleIndices.Add(25);
            // From here on the triangles use only vertices 1 to 12. They cover the run 1 to 12
            // that was listed earlier, where vertices alternate between the two x planes.
            meshGeometry3D.TriangleIndices.Add(11);
            meshGeometry3D.TriangleIndices.Add(12);
            meshGeometry3D.TriangleIndices.Add(10);
            meshGeometry3D.TriangleIndices.Add(8);
            meshGeometry3D.TriangleIndices.Add(10);
            meshGeometry3D.TriangleIndices.Add(12);
            meshGeometry3D.TriangleIndices.Add(6);
            meshGeometry3D.TriangleIndices.Add(8);
            meshGeometry3D.TriangleIndices.Add(12);
            meshGeometry3D.TriangleIndices.Add(2);
            meshGeometry3D.TriangleIndices.Add(6);
            meshGeometry3D.TriangleIndices.Add(12);
            meshGeometry3D.TriangleIndices.Add(10);
            meshGeometry3D.TriangleIndices.Add(9);
            meshGeometry3D.TriangleIndices.Add(11);
            meshGeometry3D.TriangleIndices.Add(9);
            meshGeometry3D.TriangleIndices.Add(10);
            meshGeometry3D.TriangleIndices.Add(8);
            meshGeometry3D.TriangleIndices.Add(7);
            meshGeometry3D.TriangleIndices.Add(8);
            meshGeometry3D.TriangleIndices.Add(6);
            meshGeometry3D.TriangleIndices.Add(8);
            meshGeometry3D.TriangleIndices.Add(7);
            meshGeometry3D.TriangleIndices.Add(9);
            meshGeometry3D.TriangleIndices.Add(5);
            meshGeometry3D.TriangleIndices.Add(6);
            meshGeometry3D.TriangleIndices.Add(4);
            meshGeometry3D.TriangleIndices.Add(6);
            meshGeometry3D.TriangleIndices.Add(5);
            meshGeometry3D.TriangleIndices.Add(7);
            meshGeometry3D.TriangleIndices.Add(2);
            meshGeometry3D.TriangleIndices.Add(4);
            meshGeometry3D.TriangleIndices.Add(6);
            meshGeometry3D.TriangleIndices.Add(2);
            meshGeometry3D.TriangleIndices.Add(1);
            meshGeometry3D.TriangleIndices.Add(4);
            meshGeometry3D.TriangleIndices.Add(3);
            meshGeometry3D.TriangleIndices.Add(4);
            meshGeometry3D.TriangleIndices.Add(1);
            meshGeometry3D.TriangleIndices.Add(4);
            meshGeometry3D.TriangleIndices.Add(3);
            meshGeometry3D.TriangleIndices.Add(5);
        }

        /// <summary>
        /// Builds the rear half of the grille, mirroring BuildFrontGrille. It uses the same axis,
        /// radius and segment values with the angle ranges exchanged, so both halves share the seam
        /// lines at ±π/2.
        /// </summary>
        protected override void BuildRearGrille()
        {
            MeshGeometry3D meshGeometry3D = new MeshGeometry3D();
            // Attached before filling, as in BuildFrontGrille, so RearGrille ends up showing the
            // populated mesh.
            RearGrille.Geometry = meshGeometry3D;

            // Cylinder range π/2 to 1.5π, the half-turn that BuildFrontGrille's -π/2 to π/2 leaves
            // out. Together the two cover 2π. Caps are again disabled so the side stays open.
            MeshBuilder.AddCylinder(meshGeometry3D, new Point3D(0, 0, 0), new Vector3D(0, queryInitialized, 0), captionLength, handlerInstance, false, false, Math.PI / 2, Math.PI * 1.5);
            // Sphere range -π/2 to π/2 is the cylinder range of BuildFrontGrille, just as that
            // method's sphere takes this method's cylinder range. Changing one of these four
            // ranges without its counterpart leaves a gap or an overlap between the two halves.
            MeshBuilder.AddTopHalfSphere(meshGeometry3D, new Point3D(0, queryInitialized, 0), captionLength, (int?)40, handlerInstance, -Math.PI / 2, Math.PI / 2);
        }
    }
}
