using System;
using System.Collections.Generic;

using SlimDX;
using SlimDX.Direct3D9;
using GALRALIX.SOLVETOR;
using static GALRALIX.SOLVETOR.Engine;
using GALRALIX.X3E.ThreeDeeViewer.Graphics;

namespace GALRALIX.X3E.ThreeDeeViewer.Graphics
{
	//
	// Implements BOB file of version 1 (as founds in CUT containers for X3F)
	//
	// Structure of the file:
	// BOB -- root container
	//     Scene  -- scene container
	//         Frame  -- scene frame
	//     Node  -- 3D model from X2M files, also may contain children nodes
	//         Frame  -- animation, nodes and scene may have multiple; the first one is the default
	//     Model
	//         File  -- name of X2M file
	//         Refs  --
	//         Weps  -- known weapons
	//
	internal class Scene : GraphicObject, IEnumerable<Scene.Node>
	{
		[Flags]
		public enum ObjectFlags
		{
			camera =     0x01,
			direct =     0x02,
			light =      0x08,
			body =       0x40,
			/// <summary>
			/// model is an alias of body, so both names test the same 0x40 bit; the loader's model
			/// check matches any body node.
			/// </summary>
			model =      body,
			scene =      0x80,
		}

		[Flags]
		public enum FrameFlags
		{
			linear =           0x0001,
			rotation =         0x0002,
			four =             0x0004,
			targetPosition =   0x0008,
			samePosition =     0x0010,
			sameRotation =     0x0020,
			sameTarget =       0x0040,
			bezier =           0x0080,
			sameScale =        0x0100,
			color =            0x0200,
			sameColor =        0x0400,
			fov =              0x0800,
			sameFov =          0x1000,
			rotationAbsolute = 0x2000,
			tcbPositionInfo =  0x4000,
			tcbRotationInfo =  0x8000,
			bezierPosition =   0x10000,
			tcbTargetPosition= 0x20000,
			tcbFakeRotation =  0x40000,
		}

		// Implements each node described in BOB file:
		// scene, model, camera, light, direct; maybe more.
		public class Node : GraphicObject, IEnumerable<Node>
		{
			public ObjectFlags flags;
			public int id;
			public string resourceName;
			public int cockpitIndex;
			public int parentID;
			public string name;
			public List<Frame> frames = new List<Frame>();
			public List<Node> children = new List<Node>();
			
			/// <summary>
			/// Frame 0 overwrites position and rotation on every update, so changes made directly
			/// to transform.position or transform.rotation on a node with frames last only until
			/// the next update.
			/// </summary>
			public override void Update(Transformations parentTransform)
			{
				// Position and rotation are taken from the default frame.
				if (frames.Count > 0)
				{
					transform.position = frames[0].position;
					transform.rotation = frames[0].rotation;
				}

				// The base update must run before the children so each child is given this node's
				// freshly computed transform as its parent.
				base.Update(parentTransform);
				foreach (Node n in children)
				{
					n.Update(transform);
				}
			}
			

			public override void Present(Device device, WorldTransformations transforms)
			{
				// A hidden node returns before its children, so hiding a node hides its whole
				// subtree.
				if (!visible)
				{
					return;
				}

				// Present children
				foreach (Node child in children)
				{
					child.Present(device, transforms);
				}
			}

			/// <summary>
			/// Returns the union of the children's boxes, each mapped by that child's local
			/// transform; this node's own transform is not applied.
			/// </summary>
			public virtual BoundingBox GetBounds()
			{
				// A node without children returns a default-constructed box.
				if (children.Count == 0)
				{
					return new BoundingBox();
				}

				// The first child seeds the box and is merged again in the loop; merging a box
				// with itself leaves it unchanged.
				BoundingBox bounds = MeshOps.Transform(
						children[0].GetBounds(), children[0].transform.localTransform);
				BoundingBox newBounds;
				foreach (Node child in children)
				{
					newBounds = MeshOps.Transform(
							child.GetBounds(), child.transform.localTransform);
					bounds = BoundingBox.Merge(bounds, newBounds);
				}
				return bounds;
			}

			public new System.Collections.Generic.IEnumerator<Scene.Node> GetEnumerator()
			{
				return children.GetEnumerator();
			}

			System.Collections.IEnumerator System.Collections.IEnumerable.GetEnumerator()
			{
				return children.GetEnumerator();
			}
		}

		// Refers to X2M model and renders it.
		public class ModelNode : Node
		{
			public Model model;

			public ModelNode()
			{
			}

			public ModelNode(Model m)
			{
				model = m;
				// fileName is copied only when a model is given; with null it keeps its default.
				if (m != null)
				{
					fileName = m.fileName;
				}
			}

			public override void Present(Device device, WorldTransformations transforms)
			{
				// The model is drawn with its global transform composed with the world-view
				// matrix; base.Present then draws the children and repeats the visibility check.
				if (visible && model != null)
				{
					model.Present(device,
							transform.globalTransform * transforms.worldView);
				}
				base.Present(device, transforms);
			}

			/// <summary>
			/// Only the model's own box is returned; children are not included, unlike
			/// Node.GetBounds.
			/// </summary>
			public override BoundingBox GetBounds()
			{
				if (model == null)
				{
					return new BoundingBox();
				}
				return model.boundingBox;
			}
		}

		// Each scene has collection of frames (the number is usually 12 for X3F).
		// The first frame is the one which is displayed by default.
		public class Frame
		{
			public FrameFlags flags;
			public Vector3 position;
			public Quaternion rotation;
			public int duration;
			public int index;

			public Frame()
			{ }

			public Frame(Vector3 position, Quaternion rotation)
			{
				this.position = position;
				this.rotation = rotation;
			}
		}

		public string info;
		public int version;

		List<Node> m_nodes = new List<Node>();

		/// <summary>
		/// Enumerates top-level nodes only; deeper nodes are reached through each node's children.
		/// </summary>
		public IEnumerator<Node> GetEnumerator()
		{
			return m_nodes.GetEnumerator();
		}

		System.Collections.IEnumerator System.Collections.IEnumerable.GetEnumerator()
		{
			return m_nodes.GetEnumerator();
		}

		public Node Add(Node node)
		{
			m_nodes.Add(node);
			return node;
		}

		/// <summary>
		/// There is no setter; an out-of-range index throws as List indexing does.
		/// </summary>
		public Node this[int index] // Read-only
		{
			get
			{
				return m_nodes[index];
			}
		}

		public override void Present(Device device, WorldTransformations transforms)
		{
			foreach (Node node in this)
			{
				node.Present(device, transforms);
			}
		}

		public override void Update(Transformations parentTtransform)
		{
			foreach (Node node in this)
			{
				// Every top-level node receives the same parent transform.
				node.Update(parentTtransform);
			}
		}
	}
}
