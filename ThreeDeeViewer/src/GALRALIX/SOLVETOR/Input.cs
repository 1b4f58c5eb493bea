using System;
using System.Windows.Forms;
using SlimDX;
using SlimDX.DirectInput;

namespace GALRALIX.SOLVETOR
{
	/// <summary>
	/// Input state of the engine's control.
	/// </summary>
	class Input : IDisposable
	{
		public enum AcquireMode
		{
			windows, // from the window's own mouse messages
		}

		public class Mouse
		{
			Control m_control;

			public Vector2 position;
			public MouseButtons buttons;
			public int wheel; // sum of all wheel deltas

			public Mouse(Control control)
			{
				m_control = control;
			}

			/// <summary>
			/// The mode and level are not used; the mouse is read from the control's own events.
			/// Call this once per Unacquire, or every event is handled twice and wheel deltas count
			/// double.
			/// </summary>
			public void Acquire(AcquireMode mode, CooperativeLevel level)
			{
				m_control.MouseMove += OnMouse;
				m_control.MouseDown += OnMouseDown;
				m_control.MouseUp += OnMouse;
				m_control.MouseWheel += OnMouse;
			}

			/// <summary>
			/// Removing a handler that was never added does nothing, so Dispose may run without an
			/// Acquire.
			/// </summary>
			public void Unacquire()
			{
				m_control.MouseMove -= OnMouse;
				m_control.MouseDown -= OnMouseDown;
				m_control.MouseUp -= OnMouse;
				m_control.MouseWheel -= OnMouse;
			}

			void OnMouseDown(object sender, MouseEventArgs e)
			{
				m_control.Focus(); // the wheel goes to the focused control
				OnMouse(sender, e);
			}

			/// <summary>
			/// Delta is zero except on wheel events, so summing it in every handler only
			/// accumulates the wheel. Control.MouseButtons gives every button still held, which
			/// matters after a MouseUp.
			/// </summary>
			void OnMouse(object sender, MouseEventArgs e)
			{
				position = new Vector2(e.X, e.Y);
				buttons = Control.MouseButtons;
				wheel += e.Delta;
			}
		}

		public Mouse mouse;

		public Input(Control control)
		{
			mouse = new Mouse(control);
		}

		public void Dispose()
		{
			mouse.Unacquire();
		}
	}
}
