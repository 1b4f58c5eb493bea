/*
 * Owner-drawn progress bar that forwards its colors, font, text and fill fraction to a
 * ProgressBarLite engine, which paints it; each setter invalidates the control. Value and Maximum
 * are absolute numbers turned into the engine's 0 to 1 fraction.
 */
using System;
using System.Windows.Forms;
using System.Drawing;
using GALRALIX.X3E.UI;

namespace GALRALIX.X3E.CatManager
{
	class ProgressBar : Control
	{
		ProgressBarLite m_engine;

		public override string Text
		{
			get { return m_engine.text; }
			set
			{
				m_engine.text = value;
				Invalidate();
			}
		}

		public override Color BackColor
		{
			get { return m_engine.backgroundColor; }
			set
			{
				m_engine.backgroundColor = value;
				Invalidate();
			}
		}

		public override Color ForeColor
		{
			get { return m_engine.foregroundColor; }
			set
			{
				m_engine.foregroundColor = value;
				Invalidate();
			}
		}

		public override Font Font
		{
			get { return base.Font; }
			set
			{
				base.Font = value;
				// The engine holds its own copy of the font.
				m_engine.font = value.Clone() as Font;
				Invalidate();
			}
		}

		public Color BorderColor
		{
			get { return m_engine.borderColor; }
			set
			{
				m_engine.borderColor = value;
				Invalidate();
			}
		}

		public float PercentValue
		{
			get { return m_engine.value; }
			set
			{
				if(value < 0 || value > 1)
					throw new ArgumentOutOfRangeException("Value must be between 0 and 1.0");
				m_engine.value = value;
				Invalidate();
			}
		}

		double m_value;
		public double Value
		{
			get { return m_value; }
			set
			{
				if(value < 0)
					throw new ArgumentOutOfRangeException("Value must be >= 0.");
				m_value = value;
				// Maximum 200 and Value 50 give 0.25, and Maximum 0 gives 0. A Value above a
				// nonzero Maximum makes a fraction over 1, which PercentValue rejects.
				PercentValue = (float)(Maximum == 0 ? 0 : value / Maximum);
			}
		}

		double m_maximum;
		public double Maximum
		{
			get { return m_maximum; }
			set
			{
				if(value < 0)
					throw new ArgumentOutOfRangeException("Value must be >= 0.");
				m_maximum = value;
				// Clamps Value to the new limit and recomputes the fraction: Value 150 with
				// Maximum set to 100 becomes 100, fraction 1.
				Value = Math.Min(Value, value);	// Refresh the value
			}
		}

		public ProgressBar()
		{
			m_engine = new ProgressBarLite();
			m_engine.font = Font.Clone() as Font;
			m_engine.backgroundColor = SystemColors.Window;
			m_engine.borderColor = SystemColors.WindowText;
			m_engine.foregroundColor = SystemColors.Highlight;
		}

		protected override void Dispose(bool disposing)
		{
			if(disposing)
			{
				if(m_engine != null)
					m_engine.Dispose();
				m_engine = null;
			}

			base.Dispose(disposing);
		}

		protected override void OnResize(EventArgs e)
		{
			base.OnResize(e);
			var rect = ClientRectangle;
			// The engine's rectangle is one pixel narrower and shorter than the client area.
			rect.Height -= 1;
			rect.Width -= 1;
			m_engine.rectangle = rect;
		}

		protected override void OnPaint(PaintEventArgs e)
		{
			m_engine.Draw(e.Graphics);
		}
	}
}
