using System;
using System.Collections.Generic;
using System.Collections;
using System.Linq;
using System.Windows.Forms;
using SlimDX;
using SlimDX.Direct3D9;
using SlimDX.DirectInput;
using D3D = SlimDX.Direct3D9;
using GALRALIX.SOLVETOR;
using Buffer = SlimDX.Direct3D9.Buffer;
using X2FD = GALRALIX.X2Core.X2FD;
using Color = System.Drawing.Color;

namespace GALRALIX.X3E.ThreeDeeViewer.Graphics
{
	/// <summary>
	/// Summary description for X3DEngine.
	/// </summary>
	class X3DEngine : Engine
	{
		/// <summary>
		/// Every loaded scene and model is appended here; rendering, update, picking and
		/// device-loss handling all walk this collection.
		/// </summary>
		public Scene scene = new Scene();

		List<GraphicObject> m_gizmos = new List<GraphicObject>(10);
		Grid m_grid;
		SelectionBox m_selectionBox;
		Scene.Node m_selectedObject;
		MovingGizmo m_movingGizmo;
		AxisGizmo m_axisGizmo;
		Repository m_repository;
		public Ray m_ray;

		public bool displayGrid { get { return m_grid.visible; } set { m_grid.visible = value; } }
		public Camera Camera { get { return (Camera)base.Camera; } }
		public Engine.WorldTransformations transforms { get { return base.transforms; } }
		public Scene.Node selectedObject { get { return m_selectedObject; } set { m_selectedObject = value; } }

		Matrix CreateWorldMatrix ()
		{
			return Matrix.Identity;
		}

		T AddGizmo<T> (T g) where T : Gizmo
		{
			m_gizmos.Add(g);
			return g;
		}

		/// <summary>
		/// Creates an instance of the X3D graphics engine. If this constructor fails the 
		/// implementation is assumed to be in an inconsistent state (i.e. do not try
		/// to reinitialize).
		/// </summary>
		/// <param name="control"></param>
		public X3DEngine (Control control, IX3Editor editor)
			: base(control)
		{
			// Initialize must run before device is used by the repository and the gizmos below.
			Initialize();

			m_repository = new Repository(device, editor);
			m_grid = AddGizmo(new Grid(device));
			m_selectionBox = AddGizmo(new SelectionBox(device));
			m_movingGizmo = AddGizmo(new MovingGizmo(device));
			m_axisGizmo = AddGizmo(new AxisGizmo(device));
			m_movingGizmo.transform.position.Y = 600.0f;

			fillMode = FillMode.Wireframe; // debug

			input.mouse.Acquire(Input.AcquireMode.windows,
				SlimDX.DirectInput.CooperativeLevel.Nonexclusive
				| SlimDX.DirectInput.CooperativeLevel.Background);

			transforms.world = CreateWorldMatrix();
			// The camera is created after the world matrix is set and shares the same transforms
			// object.
			base.Camera = new MyCamera(this, transforms);
		}

		/// <summary>
		/// Load a scene (batch/cut)
		/// </summary>
		/// <param name="name"></param>
		/// <returns></returns>
		public Scene.Node LoadScene (string name)
		{
			Scene scene = m_repository.scenes.GetScene(name);
			Scene.Node node = NodeFromScene(scene);
			if (node != null)
				node.resourceName = name;
			return node;
		}

		/// <summary>
		/// Convert a Scene to a Node.  Returns null if scene is null
		/// </summary>
		/// <param name="scene"></param>
		/// <returns></returns>
		Scene.Node NodeFromScene (Scene scene)
		{
			if (scene == null)
				return null;

			// The wrapper holds references to the scene's own top-level nodes; nothing is copied.
			Scene.Node node = new Scene.Node();
			node.fileName = scene.fileName;
			node.flags = Scene.ObjectFlags.scene;
			foreach (Scene.Node child in scene) {
				node.children.Add(child);
			}

			// This single empty frame makes Update copy its zero position and zero rotation onto
			// the wrapper each update.
			node.frames.Add(new Scene.Frame());
			// Adding the wrapper to the engine's scene is what makes it rendered, updated and
			// pickable.
			this.scene.Add(node);
			return node;
		}

		/// <summary>
		/// Loads a file as a scene or as a model.
		/// </summary>
		/// <param name="file"></param>
		/// <returns></returns>
		public Scene.Node LoadFile (X2FD.File file)
		{
			Scene.Node node = null;

			MimeType fileType = MimeTypeProbe.GetMimeType(file);
			// Only model loading is guarded: its errors are logged and yield null, while
			// exceptions from scene loading propagate to the caller.
			if (fileType == MimeType.binaryScene || fileType == MimeType.textSene) {
				node = NodeFromScene(m_repository.scenes.LoadScene(file));
			}
			else {
				try {
					node = NodeFromModel(m_repository.models.LoadModel(file));
				}
				catch (Exception e) {
					Trace.AddError("Error loading model '{0}': {1}", file.fileName, e.Message);
				}
			}

			return node;
		}

		/// <summary>
		/// Load a model
		/// </summary>
		/// <param name="objectID"></param>
		/// <returns></returns>
		public Scene.Node LoadModel (object objectID)
		{
			Model model = m_repository.models.GetModel(objectID.ToString());
			Scene.Node node = NodeFromModel(model);
			if (node != null)
				node.resourceName = objectID.ToString();
			return node;
		}

		/// <summary>
		/// Convert a Model to a Node
		/// </summary>
		/// <param name="m"></param>
		/// <returns></returns>
		Scene.ModelNode NodeFromModel (Model m)
		{
			if (m == null)
				return null;

			Scene.ModelNode node = new Scene.ModelNode(m);
			node.frames.Add(new Scene.Frame());
			scene.Add(node);
			return node;
		}

		/// <summary>
		/// Does rendering
		/// </summary>
		public override void OnRender ()
		{
			device.SetTransform(TransformState.Projection, transforms.projection);
			device.SetTransform(TransformState.World, transforms.worldView);
			// Picking runs before drawing, so the selection drawn this frame matches the current
			// mouse position.
			MouseStuff();

			m_grid.Present(device, transforms);

			scene.Present(device, transforms);

			DrawSelection();
		}

		public override void OnUpdateScene ()
		{
			base.OnUpdateScene();
			scene.Update(new GraphicObject.Transformations(0));
		}

		/// <summary>
		/// Return a ray projected from point pos on the near clip plane to pos on the
		/// far clip plane. Transforms the know view matrix from view to local space through
		/// the inverse of the same world matrix used to transform our location into 3d (in 
		/// local space.
		/// </summary>
		/// <param name="pos"></param>
		/// <returns></returns>
		private Ray CastRay (Vector2 pos)
		{
			// what is the clip surface size?
			System.Drawing.Size clipSurfaceSize = surface.ClientSize;

			// compute the location on the projection plane (cliping plane)
			// 2x/width - 1 brings us from 0..w to -1..1,
			// divide by view.M11 takes us from -1..1 to VVR to M11 
			// This essentially converts the 2d window to 3d and adjusts it using 
			// the inverse of our projection matrix.  
			Vector3 vm = new Vector3(
				(2.0f * pos.X / clipSurfaceSize.Width - 1) / transforms.projection.M11,
				(2.0f * pos.Y / clipSurfaceSize.Height - 1) / -transforms.projection.M22,
				1.0f);

			// get your world matrix and reverse/invert it.
			Matrix m = transforms.world * transforms.view;
			// Inverts in place; m now maps view space back to world (model) space.
			m.Invert();

			// convert vm to localized (model) space
			// vm is a 3 valued vector, m is a 4x4 to get 
			// put that has to have a 1 in the 4th postition of v.  
			// For now, it will just drop out.
			//
			// m transformed by the inverse of our view matrix (what is loaded in device).
			Vector3 normal = new Vector3(
				vm.X * m.M11 + vm.Y * m.M21 + vm.Z * m.M31,
				vm.X * m.M12 + vm.Y * m.M22 + vm.Z * m.M32,
				vm.X * m.M13 + vm.Y * m.M23 + vm.Z * m.M33);

			// normalize the normal.
			normal.Normalize();

			// return a ray who's (model) origin is m's origin, head pointing in 
			// the direction of the projected normal.
			return new Ray(new Vector3(m.M41, m.M42, m.M43), normal);
		}

		/// <summary>
		/// build and cast a ray from the current mouse position
		/// </summary>
		/// <returns></returns>
		Ray RayFromMouse ()
		{
			return CastRay((Vector2)input.mouse.position);
		}

		void MouseStuff ()
		{
			// a ray using the current mouse position.
			m_ray = RayFromMouse();

			HitTest(m_ray);
		}

		void HitTestQuick (IEnumerable<Scene.Node> nodes, Ray ray, LinkedList<Scene.Node> objs)
		{
			Walk<Scene.ModelNode>(scene, WalkMode.modelsOnly, (Scene.ModelNode node) => {
				if (node.model == null)
					return;

				// test against the bounding sphere
				BoundingSphere bs = node.model.boundingSphere;

				// can we leave this in local space since we'll be in world space soon?
				// in our work on this, we've taken a shortcut and said our models only
				// operate on translation, no rotations.  We need to add that functionality
				// though and use a real transform when everything is worked out.			
				bs.Center = Vector3.TransformCoordinate(bs.Center, node.transform.globalTransform);
				// The radius is scaled by the length of the first row only. A uniform scale of 2
				// doubles it; with non-uniform scale only the X row counts.
				bs.Radius *= new Vector3(node.transform.globalTransform.M11, node.transform.globalTransform.M12, node.transform.globalTransform.M13).Length();
				float d;
				if (Ray.Intersects(ray, bs, out d)) {
					objs.AddLast(node);
				}
			});
		}

		/// <summary>
		/// Broad phase uses bounding spheres, then an exact mesh test on the candidates. Hits are
		/// sorted by distance and the nearest becomes the selection; no hit clears it. This runs
		/// every frame from OnRender.
		/// </summary>
		void HitTest (Ray ray)
		{
			LinkedList<Scene.Node> objs = new LinkedList<Scene.Node>();
			HitTestQuick(scene, ray, objs);

			List<HitStruct> hits = new List<HitStruct>();

			// get actual meshes from bounding box hits
			float dist = 0f;
			foreach (Scene.ModelNode node in objs) {
				// The ray is moved into the mesh's own space through the inverse of model scale
				// times global transform, so the mesh is tested untransformed.
				Ray localRay = MeshOps.Transform(ray,
					Matrix.Invert(Matrix.Scaling(node.model.scale) * node.transform.globalTransform));
				// Only the first mesh part is tested.
				if (node.model.mesh[0].mesh.Intersects(localRay, out dist)) {
					hits.Add(new HitStruct(dist, node));
				}
			}

			hits.Sort(HitStruct.comparer);
			selectedObject = (hits.Count > 0 ? hits[0].node : null);
		}

		void DrawSelection ()
		{
			// Hidden first, so the box stays hidden on frames with no selection.
			m_selectionBox.visible = false;
			// next, if we have a selected object, draw it as selected.
			if (selectedObject == null)
				return;

			BoundingBox bb = selectedObject.GetBounds();
			m_selectionBox.transform.position = MeshOps.Center(bb);
			m_selectionBox.size = MeshOps.Size(bb);

			// The box is drawn in the selected node's global space, so its centre and size come
			// from the node's own bounds.
			Engine.WorldTransformations w = transforms.Clone(selectedObject.transform.globalTransform);
			m_selectionBox.visible = true;

			m_selectionBox.Present(device, w);
		}

		/// <summary>
		/// dispose all storage (and native/non-manage storage)
		/// </summary>
		public override void Dispose ()
		{
			// early out
			if (disposed)
				return;

			// do your thing
			m_grid.Dispose();
			m_selectionBox.Dispose();
			m_repository.Dispose();
			foreach (Gizmo g in m_gizmos) {
				g.Dispose();
			}

			// let base do its thing
			base.Dispose();
		}

		/// <summary>
		/// Lost device for this instance
		/// </summary>
		protected override void OnDeviceLost ()
		{
			// Device-owned resources of models and gizmos are released here and recreated in
			// OnDeviceReset; both walks must cover the same objects.
			Walk<Scene.ModelNode>(scene, WalkMode.modelsOnly, (Scene.ModelNode node) => {
				if (node.model != null) node.model.DeviceLost();
			});

			foreach (Gizmo g in m_gizmos) {
				g.OnDeviceLost();
			}
		}

		/// <summary>
		/// Reset device for this instance
		/// </summary>
		protected override void OnDeviceReset ()
		{
			backgroundColor = Color.LightGray;
			// The self-assignment makes the fillMode setter run again after the reset.
			fillMode = fillMode;

			device.SetRenderState(RenderState.Lighting, true);
			device.SetRenderState(RenderState.Ambient, Color.White.ToArgb());

			// setup lights
			Light light = new Light();
			light.Type = LightType.Directional;
			light.Diffuse = (Color4)Color.White;
			light.Direction = new Vector3(1, -1, 0);
			device.SetLight(0, light);
			device.EnableLight(0, true);

			light = new Light();
			light.Type = LightType.Point;
			light.Diffuse = (Color4)Color.White;
			light.Position = new Vector3(10000, -10000, 0);
			light.Range = float.MaxValue;
			device.SetLight(1, light);

			Walk<Scene.ModelNode>(scene, WalkMode.modelsOnly, (Scene.ModelNode node) => {
				if (node.model != null) node.model.DeviceReset(device);
			});

			foreach (Gizmo g in m_gizmos) {
				g.OnDeviceReset();
			}
		}

		struct HitStruct
		{
			public Scene.ModelNode node;
			public float distance;

			public HitStruct (float d, Scene.ModelNode n)
			{
				distance = d;
				node = n;
			}

			public class Comparer : IComparer<HitStruct>
			{
				public int Compare (HitStruct x, HitStruct y)
				{
					// Ascending distance, so index 0 is the nearest hit.
					return x.distance.CompareTo(y.distance);
				}
			}
			public static Comparer comparer = new Comparer();
		}

		enum WalkMode
		{
			all,
			modelsOnly
		}

		/// <summary>
		/// Depth-first, parent before children. Children are always descended, so models under
		/// plain nodes are still reached. With WalkMode.all, T must be Scene.Node, or the cast
		/// fails on plain nodes.
		/// </summary>
		void Walk<T> (IEnumerable<Scene.Node> nodes, WalkMode mode, Action<T> action) where T : Scene.Node
		{
			foreach (Scene.Node n in nodes) {
				if (mode == WalkMode.all || n is Scene.ModelNode)
					action((T)n);
				Walk<T>(n.children, mode, action);
			}
		}
	}

	abstract class Camera : ICamera
	{
		protected Engine.WorldTransformations m_transforms;
		protected X3DEngine m_engine;

		public abstract Vector3 target { set; }

		public abstract void Update (GALRALIX.SOLVETOR.Input input);

		public Camera (X3DEngine engine, Engine.WorldTransformations t)
		{
			m_engine = engine;
			m_transforms = t;
		}
	}
}
