/*
 * Keeps an orbit camera as yaw, pitch and distance around a target point, and rebuilds the shared
 * view matrix whenever the target is set or the engine's frame calls Update with the mouse state.
 */
using System;
using System.Windows.Forms;
using SlimDX;
using GALRALIX.SOLVETOR;

namespace GALRALIX.X3E.ThreeDeeViewer.Graphics
{
	/// <summary>
	/// Orbits the target: drag with the left button to turn around it, with the right button or the wheel
	/// to come nearer or go farther.
	/// </summary>
	class MyCamera : Camera
	{
		Vector3 m_target;
		float m_yaw, m_pitch = 0.4f, m_distance = 25000;
		Vector2 m_lastPosition;
		int m_lastWheel;

		public MyCamera(X3DEngine engine, Engine.WorldTransformations t)
			: base(engine, t)
		{
			UpdateView();
		}

		public override Vector3 target
		{
			set
			{
				m_target = value;
				UpdateView();
			}
		}

		public override void Update(Input input)
		{
			Input.Mouse mouse = input.mouse;
			float dx = mouse.position.X - m_lastPosition.X;
			float dy = mouse.position.Y - m_lastPosition.Y;
			if ((mouse.buttons & MouseButtons.Left) != 0)
			{
				m_yaw -= dx * 0.01f;
				// Pitch is held within ±1.5 rad, short of ±π/2, so the view direction never
				// becomes parallel to the (0,1,0) up vector.
				m_pitch = Math.Max(-1.5f, Math.Min(1.5f, m_pitch + dy * 0.01f));
			}
			if ((mouse.buttons & MouseButtons.Right) != 0)
			{
				// Dragging 100 pixels down multiplies the distance by 1.01^100, about 2.7.
				m_distance *= (float)Math.Pow(1.01, dy);
			}
			// A wheel delta of 120 scales the distance by 0.999^120, about 0.89, bringing the
			// camera closer.
			m_distance *= (float)Math.Pow(0.999, mouse.wheel - m_lastWheel);
			m_lastPosition = mouse.position;
			m_lastWheel = mouse.wheel;
			UpdateView();
		}

		void UpdateView()
		{
			// With yaw and pitch at 0 the eye sits at the target plus (0, 0, -distance).
			Vector3 eye = m_target + new Vector3(
				(float)(Math.Cos(m_pitch) * Math.Sin(m_yaw)),
				(float)Math.Sin(m_pitch),
				(float)(-Math.Cos(m_pitch) * Math.Cos(m_yaw))) * m_distance;
			m_transforms.view = Matrix.LookAtLH(eye, m_target, new Vector3(0, 1, 0));
		}
	}
}
