/*
 * Builds a wireframe-and-panel cube for a 3D scene: one mesh of six edge segments, three inset
 * face panels and three letter labels, all held in a single Model3DGroup that becomes the visual's
 * Content. The constructor gives only the edge and face models a DiffuseMaterial, and the brush
 * updates later change that same material object instead of replacing it. Each dependency
 * property's change callback rebuilds only the part that depends on it, except BoxSize, which
 * rebuilds every mesh. WPF does not run change callbacks for default values, so the constructor
 * must call the update methods itself.
 */
using PRIRORA.GUIUtils.ThreeD;
using System.Runtime.CompilerServices;
using System.Windows;
using System.Windows.Media;
using System.Windows.Media.Media3D;

namespace PRIRORA.WpfCustomControls.Ambisonics
{
    public class AmbiSceneBox : ModelVisual3D
    {
        /// <summary>
        /// Every edge segment goes into this one model's mesh, so all edges share one material and
        /// one brush.
        /// </summary>
        private readonly GeometryModel3D _lines = new GeometryModel3D();
        private readonly GeometryModel3D _leftFace = new GeometryModel3D();
        private readonly GeometryModel3D _rightFace = new GeometryModel3D();
        private readonly GeometryModel3D _bottomFace = new GeometryModel3D();
        private readonly GeometryModel3D _frontText = new GeometryModel3D();
        private readonly GeometryModel3D _leftText = new GeometryModel3D();
        private readonly GeometryModel3D _topText = new GeometryModel3D();

        public AmbiSceneBox()
        {
            Model3DGroup group = new Model3DGroup();

            // UpdateLineBrush and UpdateFaceBrush reach these materials with an "as
            // DiffuseMaterial" cast, so if one of these is replaced by another material type,
            // later brush changes are skipped for that model.
            var faces = new GeometryModel3D[] { _lines, _leftFace, _rightFace, _bottomFace };
            foreach (GeometryModel3D transform3D in faces)
            {
                transform3D.Material = new DiffuseMaterial();
                group.Children.Add(transform3D);
            }

            // The label models get no material here; their appearance comes from TextBrush, which
            // UpdateLabels passes to the label builder.
            GeometryModel3D[] texts = new GeometryModel3D[] { _frontText, _leftText, _topText };
            foreach (GeometryModel3D transform3D in texts)
                group.Children.Add(transform3D);

            Content = group;

            // Geometry is built first, then the brushes are copied from the current property
            // values (the defaults unless set earlier) into the materials created above.
            UpdateGeometry();
            UpdateLineBrush();
            UpdateFaceBrush();
        }

        /// <summary>
        /// BoxSize is the full edge length; every mesh uses half of it as the distance from the
        /// centre to each side, so a change rebuilds edges, faces and labels.
        /// </summary>
        public static readonly DependencyProperty BoxSizeProperty =
            DependencyProperty.Register("BoxSize", typeof(double), typeof(AmbiSceneBox),
                new PropertyMetadata(4.0, (d, e) => ((AmbiSceneBox)d).UpdateGeometry()));

        /// <summary>
        /// Shrinks each face panel toward its centre. With BoxSize 4 and 0.1, half-size is 2 and
        /// the inner extent is 2 × 0.9 = 1.8, so each panel is 3.6 across and leaves a 0.2 margin
        /// to the edges; at 1 the panels collapse to zero size.
        /// </summary>
        public static readonly DependencyProperty FaceGapProportionProperty =
            DependencyProperty.Register("FaceGapProportion", typeof(double), typeof(AmbiSceneBox),
                new PropertyMetadata(0.1, (d, e) => ((AmbiSceneBox)d).UpdateFaces()));

        public static readonly DependencyProperty LineThicknessProperty =
            DependencyProperty.Register("LineThickness", typeof(double), typeof(AmbiSceneBox), 
                new PropertyMetadata(0.03, (d, e) => ((AmbiSceneBox)d).UpdateLines()));

        /// <summary>
        /// The brush is passed to the label builder, not set on a material, so changing it rebuilds
        /// all three labels.
        /// </summary>
        public static readonly DependencyProperty TextBrushProperty =
            DependencyProperty.Register("TextBrush", typeof(Brush), typeof(AmbiSceneBox),
                new PropertyMetadata(Brushes.White, (d, e) => ((AmbiSceneBox)d).UpdateLabels()));

        public static readonly DependencyProperty OuterBoxBrushProperty =
            DependencyProperty.Register("OuterBoxBrush", typeof(Brush), typeof(AmbiSceneBox),
                new PropertyMetadata(Brushes.White, (d, e) => ((AmbiSceneBox)d).UpdateLineBrush()));

        public static readonly DependencyProperty FaceBrushProperty =
            DependencyProperty.Register("FaceBrush", typeof(Brush), typeof(AmbiSceneBox),
                new PropertyMetadata(Brushes.Gray, (d, e) => ((AmbiSceneBox)d).UpdateFaceBrush()));

        public double BoxSize { get { return (double)GetValue(BoxSizeProperty); } set { SetValue(BoxSizeProperty, value); } }
        
        public double FaceGapProportion { get { return (double)GetValue(FaceGapProportionProperty); } set { SetValue(FaceGapProportionProperty, value); } }
        
        public double LineThickness { get { return (double)GetValue(LineThicknessProperty); } set { SetValue(LineThicknessProperty, value); } }
        
        public Brush TextBrush { get { return (Brush)GetValue(TextBrushProperty); } set { SetValue(TextBrushProperty, value); } }
        
        public Brush OuterBoxBrush { get { return (Brush)GetValue(OuterBoxBrushProperty); } set { SetValue(OuterBoxBrushProperty, value); } }
        
        public Brush FaceBrush { get { return (Brush)GetValue(FaceBrushProperty); } set { SetValue(FaceBrushProperty, value); } }

        private void UpdateLineBrush()
        {
            DiffuseMaterial _material = _lines.Material as DiffuseMaterial;
            if (_material != null)
            {
                _material.Brush = OuterBoxBrush;
            }
        }

        private void UpdateFaceBrush()
        {
            foreach(GeometryModel3D _model in new GeometryModel3D[] {_leftFace, _rightFace, _bottomFace })
            {
                DiffuseMaterial _material = _model.Material as DiffuseMaterial;
                if(_material != null)
                {
                    _material.Brush = FaceBrush;
                }
            }
        }

        private void UpdateGeometry()
        {
            UpdateLines();
            UpdateFaces();
            UpdateLabels();
        }

        /// <summary>
        /// The six segments form one closed path through the corners (+,-,-), (+,+,-), (+,+,+),
        /// (-,+,+), (-,-,+), (-,-,-) and back to the start; the corners (-,+,-) and (+,-,+) are not
        /// on it. A new mesh is assigned each time rather than editing the old one.
        /// </summary>
        private void UpdateLines()
        {
            double _outer = 0.5 * BoxSize;

            MeshGeometry3D geometry = new MeshGeometry3D();
            MeshBuilder.AddLineSegment(geometry, new Point3D(_outer, -_outer, -_outer), new Point3D(_outer, _outer, -_outer), new Vector3D(0, 0, 1), LineThickness);
            MeshBuilder.AddLineSegment(geometry, new Point3D(_outer, _outer, -_outer), new Point3D(_outer, _outer, _outer), new Vector3D(0, 1, 0), LineThickness);
            MeshBuilder.AddLineSegment(geometry, new Point3D(_outer, _outer, _outer), new Point3D(-_outer, _outer, _outer), new Vector3D(0, 1, 0), LineThickness);
            MeshBuilder.AddLineSegment(geometry, new Point3D(-_outer, _outer, _outer), new Point3D(-_outer, -_outer, _outer), new Vector3D(0, 0, 1), LineThickness);
            MeshBuilder.AddLineSegment(geometry, new Point3D(-_outer, -_outer, _outer), new Point3D(-_outer, -_outer, -_outer), new Vector3D(1, 0, 0), LineThickness);
            MeshBuilder.AddLineSegment(geometry, new Point3D(-_outer, -_outer, -_outer), new Point3D(_outer, -_outer, -_outer), new Vector3D(0, 0, 1), LineThickness);

            _lines.Geometry = geometry;
        }

        /// <summary>
        /// The panels lie on the planes z = +half, x = +half and y = -half, which are the three
        /// sides that meet at the corner (+,-,+) left out of the edge path.
        /// </summary>
        private void UpdateFaces()
        {
            double _outer = 0.5 * BoxSize;
            // The inner extent is computed from half the box size, so the gap is a proportion of
            // half the edge length on each side.
            double _innner = _outer * (1 - FaceGapProportion);

            MeshGeometry3D geometry = new MeshGeometry3D();
            MeshBuilder.AddRectangle(geometry, new Point3D(-_innner, -_innner, _outer), new Point3D(-_innner, _innner, _outer), new Point3D(_innner, _innner, _outer), new Point3D(_innner, -_innner, _outer));
            _leftFace.Geometry = geometry;

            geometry = new MeshGeometry3D();
            MeshBuilder.AddRectangle(geometry, new Point3D(_outer, -_innner, _innner), new Point3D(_outer, _innner, _innner), new Point3D(_outer, _innner, -_innner), new Point3D(_outer, -_innner, -_innner));
            _rightFace.Geometry = geometry;

            geometry = new MeshGeometry3D();
            MeshBuilder.AddRectangle(geometry, new Point3D(-_innner, -_outer, -_innner), new Point3D(-_innner, -_outer, _innner), new Point3D(_innner, -_outer, _innner), new Point3D(_innner, -_outer, -_innner));
            _bottomFace.Geometry = geometry;
        }

        /// <summary>
        /// Each label is placed 0.001 inside the plane of one face panel (F at z, L at x, D at
        /// negative y) and given a size argument of half the box size. Each call passes a different
        /// pair of direction vectors, which sets that label's orientation in its plane.
        /// </summary>
        private void UpdateLabels()
        {
            double _outer = 0.5 * BoxSize;

            MeshBuilder.AddTextLabelReplacing(_frontText, "F", "Arial", FontWeights.Bold, TextBrush, true, 0.5 * BoxSize, new Point3D(0, 0, _outer - 0.001), new Vector3D(-1, 0, 0), new Vector3D(0, 1, 0));
            MeshBuilder.AddTextLabelReplacing(_leftText, "L", "Arial", FontWeights.Bold, TextBrush, true, 0.5 * BoxSize, new Point3D(_outer - 0.001, 0, 0), new Vector3D(0, 0, 1), new Vector3D(0, 1, 0));
            MeshBuilder.AddTextLabelReplacing(_topText, "D", "Arial", FontWeights.Bold, TextBrush, true, 0.5 * BoxSize, new Point3D(0, -(_outer - 0.001), 0), new Vector3D(-1, 0, 0), new Vector3D(0, 0, 1));
        }
    }
}
