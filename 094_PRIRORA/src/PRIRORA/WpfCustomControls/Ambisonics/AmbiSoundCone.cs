/*
 * Draws a truncated cone as WPF 3D content and rebuilds its mesh whenever a shape property
 * changes. One GeometryModel3D with a DiffuseMaterial is created once and kept as the visual's
 * Content. Each shape property's change callback calls UpdateGeometry, which swaps in a newly
 * built MeshGeometry3D. The Brush callback only recolours the existing material. The constructor
 * runs both updates once, so the default shape and colour appear before any property is set.
 */
using System.Windows;
using System.Windows.Media;
using System.Windows.Media.Media3D;

using PRIRORA.GUIUtils.ThreeD;

namespace PRIRORA.WpfCustomControls.Ambisonics
{
	// A custom control that displays a cone with configurable end centres, end radii and end caps.
	public class AmbiSoundCone : ModelVisual3D
	{
		// The model in the visual
		private readonly GeometryModel3D model3D = new GeometryModel3D();

		public AmbiSoundCone()
		{
			// The material must exist before UpdateBrush runs, because UpdateBrush writes only to
			// a DiffuseMaterial.
			model3D.Material      = new DiffuseMaterial();
			this.Content = model3D;

			// Build the initial geometry and brush
			UpdateGeometry();
			UpdateBrush();
		}

		// Dependency properties
		public static readonly DependencyProperty EndCentre1Property =
			DependencyProperty.Register(nameof(EndCentre1), typeof(Point3D), typeof(AmbiSoundCone),
				new PropertyMetadata(new Point3D(), (d, e) => ((AmbiSoundCone)d).UpdateGeometry()));

		public static readonly DependencyProperty EndCentre2Property =
			DependencyProperty.Register(nameof(EndCentre2), typeof(Point3D), typeof(AmbiSoundCone),
				new PropertyMetadata(new Point3D(), (d, e) => ((AmbiSoundCone)d).UpdateGeometry()));

		/// <summary>
		/// Every shape property rebuilds the whole mesh, so setting several in a row builds one
		/// mesh per change.
		/// </summary>
		public static readonly DependencyProperty Radius1Property =
			DependencyProperty.Register(nameof(Radius1), typeof(double), typeof(AmbiSoundCone),
				new PropertyMetadata(0.1, (d, e) => ((AmbiSoundCone)d).UpdateGeometry()));

		public static readonly DependencyProperty Radius2Property =
			DependencyProperty.Register(nameof(Radius2), typeof(double), typeof(AmbiSoundCone),
				new PropertyMetadata(2d, (d, e) => ((AmbiSoundCone)d).UpdateGeometry()));

		public static readonly DependencyProperty DrawEndCap1Property =
			DependencyProperty.Register(nameof(DrawEndCap1), typeof(bool), typeof(AmbiSoundCone),
				new PropertyMetadata(true, (d, e) => ((AmbiSoundCone)d).UpdateGeometry()));

		public static readonly DependencyProperty DrawEndCap2Property =
			DependencyProperty.Register(nameof(DrawEndCap2), typeof(bool), typeof(AmbiSoundCone),
				new PropertyMetadata(true, (d, e) => ((AmbiSoundCone)d).UpdateGeometry()));

		/// <summary>
		/// Recolouring goes through UpdateBrush alone and leaves the mesh as it is.
		/// </summary>
		public static readonly DependencyProperty BrushProperty =
			DependencyProperty.Register(nameof(Brush), typeof(Brush), typeof(AmbiSoundCone),
				new PropertyMetadata(Brushes.White, (d, e) => ((AmbiSoundCone)d).UpdateBrush()));

		// .NET Properties
		public Point3D EndCentre1
		{
			get => (Point3D)GetValue(EndCentre1Property);
			set => SetValue(EndCentre1Property, value);
		}
		public Point3D EndCentre2
		{
			get => (Point3D)GetValue(EndCentre2Property);
			set => SetValue(EndCentre2Property, value);
		}
		public double Radius1
		{
			get => (double)GetValue(Radius1Property);
			set => SetValue(Radius1Property, value);
		}
		public double Radius2
		{
			get => (double)GetValue(Radius2Property);
			set => SetValue(Radius2Property, value);
		}
		public bool DrawEndCap1
		{
			get => (bool)GetValue(DrawEndCap1Property);
			set => SetValue(DrawEndCap1Property, value);
		}
		public bool DrawEndCap2
		{
			get => (bool)GetValue(DrawEndCap2Property);
			set => SetValue(DrawEndCap2Property, value);
		}
		public Brush Brush
		{
			get => (Brush)GetValue(BrushProperty);
			set => SetValue(BrushProperty, value);
		}

		private void UpdateBrush()
		{
			// If Material were replaced by a type other than DiffuseMaterial, brush changes would
			// be ignored.
			if (model3D.Material is DiffuseMaterial material) material.Brush = Brush;
		}

		private void UpdateGeometry()
		{
			var mesh = new MeshGeometry3D();
			// The axis is the vector from end 1 to end 2, so it carries both direction and length:
			// centres (0,0,0) and (0,0,3) give the axis (0,0,3).
			MeshBuilder.AddSmoothCone(mesh, EndCentre1, EndCentre2 - EndCentre1, Radius1, Radius2,
				null, DrawEndCap1, DrawEndCap2);

			// A new mesh is assigned rather than the old one edited, so the geometry is replaced
			// in one step.
			model3D.Geometry = mesh;
		}
	}
}
