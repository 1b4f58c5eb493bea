/*
 * Runs a Direct3D 9 rendering loop through SlimDX on a WinForms control; subclasses implement
 * OnRender and may override OnUpdateScene, OnDeviceLost and OnDeviceReset. Initialize must run
 * before Pause, Resume, fillMode or Dispose, because it creates the device, the input and the
 * timer that these use. On each tick the camera reads the input and writes the shared transforms,
 * the subclass updates its scene, and the frame is cleared to the background colour and full depth
 * before drawing.
 */
using System;
using System.Drawing;
using System.Windows.Forms;
using SlimDX;
using SlimDX.Direct3D9;

namespace GALRALIX.SOLVETOR
{
	interface ICamera
	{
		void Update(Input input);
	}

	/// <summary>
	/// Direct3D engine drawing on a control. A timer on the control runs the frames (camera, scene update,
	/// render) while the engine is not paused; resizing the control loses and resets the device.
	/// </summary>
	abstract class Engine : IDisposable
	{
		public class WorldTransformations
		{
			public Matrix world = Matrix.Identity;
			public Matrix view = Matrix.Identity;
			public Matrix projection = Matrix.Identity;

			public Matrix worldView { get { return world * view; } }

			// The same view and projection around another world matrix.
			public WorldTransformations Clone(Matrix world)
			{
				// The copy is shallow, but Matrix is a value type, so later changes to the clone's
				// view or projection leave the original untouched.
				WorldTransformations t = (WorldTransformations)MemberwiseClone();
				t.world = world;
				return t;
			}
		}

		const float FOV = (float)(Math.PI / 4), NEAR = 10, FAR = 1000000;

		protected Device device;
		protected Input input;
		protected Control surface;
		protected WorldTransformations transforms = new WorldTransformations();
		protected bool disposed;

		Timer m_timer;
		FillMode m_fillMode = FillMode.Solid;
		Color m_backgroundColor = Color.Black;

		public ICamera Camera { get; set; }

		public FillMode fillMode
		{
			get { return m_fillMode; }
			set
			{
				m_fillMode = value;
				device.SetRenderState(RenderState.FillMode, (int)value);
			}
		}

		public Color backgroundColor { set { m_backgroundColor = value; } }

		protected Engine(Control surface)
		{
			this.surface = surface;
		}

		public void Initialize()
		{
			device = new Device(surface.Handle, GetPresentParameters());
			input = new Input(surface);
			SetProjection();
			OnDeviceReset();
			surface.Resize += OnSurfaceResize;
			m_timer = new Timer();
			// A tick every 40 ms gives at most 25 frames per second.
			m_timer.Interval = 40;
			m_timer.Tick += delegate { RenderFrame(); };
			Resume();
		}

		public void Pause()
		{
			m_timer.Stop();
		}

		public void Resume()
		{
			m_timer.Start();
		}

		PresentParameters GetPresentParameters()
		{
			PresentParameters p = new PresentParameters();
			// A minimized or collapsed control has zero client size, so a size of at least 1 keeps
			// the back buffer valid.
			p.BackBufferWidth = Math.Max(1, surface.ClientSize.Width);
			p.BackBufferHeight = Math.Max(1, surface.ClientSize.Height);
			return p;
		}

		void SetProjection()
		{
			Size size = surface.ClientSize;
			transforms.projection = Matrix.PerspectiveFovLH(FOV,
				(float)Math.Max(1, size.Width) / Math.Max(1, size.Height), NEAR, FAR);
		}

		void OnSurfaceResize(object sender, EventArgs e)
		{
			// Resources must be released before Reset and rebuilt after it, and the projection is
			// updated so that the aspect ratio follows the new size.
			OnDeviceLost();
			device.Reset(GetPresentParameters());
			SetProjection();
			OnDeviceReset();
		}

		void RenderFrame()
		{
			if (Camera != null)
			{
				Camera.Update(input);
			}
			OnUpdateScene();
			device.Clear(ClearFlags.Target | ClearFlags.ZBuffer, m_backgroundColor, 1, 0);
			device.BeginScene();
			OnRender();
			device.EndScene();
			device.Present();
		}

		public abstract void OnRender();

		public virtual void OnUpdateScene()
		{
		}

		protected virtual void OnDeviceLost()
		{
		}

		protected virtual void OnDeviceReset()
		{
		}

		public virtual void Dispose()
		{
			disposed = true;
			m_timer.Dispose();
			surface.Resize -= OnSurfaceResize;
			input.Dispose();
			device.Dispose();
		}
	}
}
