/*
 * Base for objects that X3DEngine draws, holding each object's position, rotation and scale in
 * Transformations. Update composes the local matrix with the parent's global matrix and stores the
 * result for later use. Subclasses draw in Present and may react to device loss and reset.
 */
using System;

using SlimDX;
using SlimDX.Direct3D9;

using static GALRALIX.SOLVETOR.Engine;

namespace GALRALIX.X3E.ThreeDeeViewer.Graphics
{
	// Abstract class implementing a single object rendered by X3DEngine.
	//
	abstract class GraphicObject : IDisposable
	{
		public Transformations transform;
		public string fileName;

		protected bool m_bDisposed = false;

		public abstract void Present(Device device, WorldTransformations transforms);

		public bool disposed
		{
			get { return m_bDisposed; }
		}

		public virtual void Dispose()
		{
			m_bDisposed = true;
		}

		public struct Transformations
		{
			public Vector3 position;
			public Quaternion rotation;
			public Vector3 scale;
			Matrix m_global;

			/// <summary>
			/// The constructor takes an ignored int because a struct's default value would have
			/// zero scale and a zero quaternion.
			/// </summary>
			public Transformations(int dummy)
			{
				position = Vector3.Zero;
				rotation = Quaternion.Identity;
				scale = new Vector3(1);
				m_global = Matrix.Identity;
			}

			public Matrix localTransform
			{
				get
				{
					// Scale, then rotate, then translate: scale 2 with position (1,0,0) maps the
					// point (1,0,0) to (3,0,0).
					return
						Matrix.Scaling(scale)
						* Matrix.RotationQuaternion(rotation)
						* Matrix.Translation(position);
				}
			}

			public Matrix globalTransform
			{
				get { return m_global; }
				set { m_global = value; }
			}
		}

		public GraphicObject()
		{
			transform = new Transformations(0);
		}

		/// <summary>
		/// This always returns local * view, as global * view is wrong by design.
		/// </summary>
		protected Matrix GetGlobalTransform(WorldTransformations transforms)
		{
			// Disregard scene transformations.
			return transform.localTransform * transforms.worldView;
		}

		public virtual void Update(Transformations parentTransform)
		{
			// The local matrix comes first, so the object is placed within its parent's frame.
			transform.globalTransform = transform.localTransform * parentTransform.globalTransform;
		}

		public virtual void OnDeviceLost()
		{
		}

		public virtual void OnDeviceReset()
		{
		}

		// Whether the object is presented.
		public bool visible = true;
	}
}
