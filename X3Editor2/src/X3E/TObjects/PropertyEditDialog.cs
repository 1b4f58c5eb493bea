/*
 * Modal dialog that edits one ObjectValue, either as its stored raw value or, when the value is
 * translated, as a friendlier form produced through an IPropertyResolver. EditValue loads the
 * value into the text box and shows the dialog. ShowValue redraws the input whenever the raw
 * checkbox changes: a combo for list types, otherwise the text box, whose text it converts between
 * raw and friendly form. The text box carries the current value between modes. On OK the input is
 * converted back into the value and checked by the resolver; on failure the old value is restored
 * and the dialog stays open.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Globalization;
using System.Windows.Forms;
using GALRALIX.X3E.TObjects;
using GALRALIX.UI;
using GALRALIX.X3E.ObjectProperties;

namespace GALRALIX.X3E.TObjects
{
	public class PropertyEditDialog : Form
	{

		#region Fields
		IPropertyResolver m_resolver;
		IList<String> m_comboValues;
		ObjectValue m_value;
		/// <summary>
		/// Set while EditValue changes the checkbox, so the CheckedChanged handler does not run
		/// ShowValue before the text box holds the starting value.
		/// </summary>
		Boolean m_loading = false;
		#endregion

		#region Constructors
		public PropertyEditDialog()
		{
			InitializeComponent();
		}
		#endregion

		#region Methods
		public DialogResult EditValue(IWin32Window owner, IPropertyResolver resolver, ObjectValue value) {
			m_resolver = resolver;
			m_value = value;
			// A list exists only as a translated view; the stored type must be one the OK handler
			// can parse from text.
			if (value.type == ObjectPropertyType.list) throw new ArgumentException("Primary value type cannot be 'list'.", "value.type");

			if (value.translatedType == ObjectPropertyType.list)
			{
				m_comboValues = m_resolver.GetPossibleValues(value);
				cmbValues.DataSource = m_comboValues;
			}

			chkRaw.Visible = value.isTranslated;

			m_loading = true;
			chkRaw.Checked = false;

			Object val;
			// Enum values become their integer, since Convert.ToString would otherwise show the
			// member name instead of the number.
			if (value.value is Enum)
			{
				 val = Convert.ToInt32(value.value);
			}
			else val = value.value;

			valueEdit.Text = ObjectToString(val);
			
			// ShowValue returns false when the value matches no combo item or a conversion threw;
			// for list translations the dialog then falls back to raw mode.
			if (!ShowValue() && m_value.translatedType == ObjectPropertyType.list)
			{
				// Show raw value because combo item does not contain the value.
				chkRaw.Checked = true;
				ShowValue();
				// The second ShowValue call runs the friendly-to-raw conversion on the text, so
				// the original raw text is put back afterwards.
				valueEdit.Text = ObjectToString(val);
			}
			m_loading = false;
			return ShowDialog(owner);
		}

		protected override void OnShown(EventArgs e)
		{
			// Runs after lblName has autosized to the property name: the combo goes 10 pixels to
			// its right, the form is widened to fit, and the text box takes the combo's place.
			cmbValues.Location = new Point(lblName.Left + lblName.Width + 10, cmbValues.Top);
			Size = new Size(cmbValues.Left + cmbValues.Width + 28, this.Height);

			valueEdit.Location = cmbValues.Location;
			valueEdit.Size = cmbValues.Size;

			lblUnit.Location = new Point(cmbValues.Location.X, lblUnit.Location.Y);
			base.OnShown(e);
		}

		private void chkRaw_CheckedChanged(object sender, EventArgs e)
		{
			if (m_loading) return;
			ShowValue();
		}

		Boolean ShowValue()
		{
			Boolean ok = true;
			lblName.Text = m_value.name;

			// Possible type for input.
			ObjectPropertyType inType;
			// Friendly mode uses the translated type; raw mode or an untranslated value uses the
			// stored type.
			if (m_value.isTranslated && !chkRaw.Checked) inType = m_value.translatedType;
			else inType = m_value.type;

			String typeName;
			switch (inType)
			{
				case ObjectPropertyType.number:
					typeName = "integer"; break;
				case ObjectPropertyType.floatNumer:
					typeName = "float"; break;
				case ObjectPropertyType.text:
				case ObjectPropertyType.PrivateString:
					typeName = "string"; break;
				default:
					typeName = null; break;
			}

			// Units
			if (chkRaw.Checked)
			{
				lblUnit.Text = null;
			}
			else
			{
				// The long unit name is preferred; with an empty long name, a unit name "km" and a
				// float input, the label reads "km (float)".
				lblUnit.Text = String.IsNullOrEmpty(m_value.unit.unitLongName) ? m_value.unit.unitName : m_value.unit.unitLongName;
			}
			if (typeName != null)
			{
				if (!String.IsNullOrEmpty(lblUnit.Text)) lblUnit.Text += " ";
				lblUnit.Text += String.Format("({0})", typeName);
			}

			Boolean isList = inType == ObjectPropertyType.list;
			cmbValues.Visible = isList;
			valueEdit.Visible = !isList;

			// Convert value if this is a translated property.
			try
			{
				if (m_value.isTranslated)
				{
					if (inType == ObjectPropertyType.list)
					{
						// Make sure value corresponds to a combo item. If not, select raw value.
						ok = SelectComboItemFromValue();
					}
					else if (m_value.translatedType == ObjectPropertyType.list && cmbValues.SelectedIndex != -1)
					{
						// Value comes from combo, output value.
						valueEdit.Text = GetValueFromCombo();
					}
					else if (!chkRaw.Checked)
					{
						// translate to friendly value
						valueEdit.Text = ObjectToString(m_resolver.ConvertValueToFriendly(m_value, valueEdit.Text), m_value.translatedType);
					}
					else
					{
						// translate to raw value
						valueEdit.Text = ObjectToString(m_resolver.ConvertFriendlyToValue(m_value, valueEdit.Text), m_value.type);
					}
				}
			}
			catch (Exception e)
			{
				MessageBox.Show(this, e.Message, null, MessageBoxButtons.OK, MessageBoxIcon.Error);
				ok = false;
			}
			return ok;
		}
		
		Boolean SelectComboItemFromValue()
		{
			Boolean ok = true;
			Int32 index = GetIndexFromValue();
			// An index outside the item range clears the selection (-1) and reports failure.
			if (index < 0 || index >= cmbValues.Items.Count)
			{
				index = -1;
				ok = false;
			}
			cmbValues.SelectedIndex = index;
			return ok;
		}

		Int32 GetIndexFromValue()
		{
			Int32 index=-1;
			// If the resolver does not handle this mapping, the text itself is read as an index,
			// e.g. "3" gives 3 and non-numeric text gives -1.
			if (!m_resolver.ConvertValueToListIndex(m_value, valueEdit.Text, ref index))
			{
				// Not supported, try plain conversion
				try { index = Convert.ToInt32(valueEdit.Text); } catch { index = -1; }
			}
			return index;
		}

		String GetValueFromCombo()
		{
			Object val = m_resolver.ConvertListIndexToValue(m_value, cmbValues.SelectedIndex);
			// A null from the resolver means the combo index is itself the stored value.
			if (val == null) val = cmbValues.SelectedIndex;
			return ObjectToString(val, ObjectPropertyType.number);
		}

		String ObjectToString(Object val, ObjectPropertyType type)
		{
			try
			{
				// Conversion failures are ignored and the value is formatted unchanged.
				if (type == ObjectPropertyType.floatNumer) val = Convert.ToSingle(val);
				else if (type == ObjectPropertyType.number) val = Convert.ToInt32(val);
			}
			catch { }
			return ObjectToString(val);
		}

		String ObjectToString(Object val)
		{
			return Convert.ToString(val);
		}

		private void btnOK_Click(object sender, EventArgs a)
		{
			// Kept so a rejected input leaves the value as it was.
			Object oldValue = m_value.value;

			try
			{
				if (m_value.isTranslated && !this.chkRaw.Checked)
				{
					// Convert "friendly" value to X3 internal
					if (m_value.translatedType == ObjectPropertyType.list)
					{
						m_value.value = GetValueFromCombo();
					}
					else
					{
						// Let resolver convert value to internal format
						m_value.value = m_resolver.ConvertFriendlyToValue(m_value, valueEdit.Text);
					}
				}
				else
				{
					// Convert as is
					switch (m_value.type)
					{
						case ObjectPropertyType.text:
						case ObjectPropertyType.PrivateString:
							m_value.value = valueEdit.Text;
							break;
						case ObjectPropertyType.number:
							if (!Conversion.IsInteger(valueEdit.Text)) throw new ApplicationException("Value must be an integer number.");
							m_value.value = Conversion.atoi(valueEdit.Text);
							break;
						case ObjectPropertyType.floatNumer:
							Double num;
							// A null format provider parses with the current culture.
							if (!Double.TryParse(valueEdit.Text, NumberStyles.Float, null, out num)) throw new ApplicationException("Value must be a float number.");
							m_value.value = num;
							break;
						default:
							throw new ArgumentException(String.Format("Don't know how to handle '{0}'.", m_value.type));
					}
				}

				
				// Validation runs after conversion, so a value that parses but is out of range is
				// still refused here.
				if (m_resolver != null)
				{
					// make sure value can be resolved correctly,
					// resolver may still refuse the value if it is outside a range
					m_resolver.CheckValue(m_value, m_value.value);
				}
			}
			catch (Exception e)
			{
				MessageBox.Show(this, String.Format("Property '{0}' has invalid value:\n\n{1}", m_value.name, e.Message), Text, MessageBoxButtons.OK, MessageBoxIcon.Warning);
				m_value.value = oldValue;	// revert old value
				// Returning without setting DialogResult keeps the dialog open for correction.
				return;
			}

			// Setting DialogResult closes the modal dialog and makes ShowDialog return OK.
			this.DialogResult = DialogResult.OK;
		}

		private void valueEdit_VisibleChanged(object sender, EventArgs e)
		{
			// Moves focus to the text box whenever it replaces the combo.
			if(valueEdit.Visible) Field.SetFocus(valueEdit);
		}
		#endregion

		#region Designer methods and components
		private System.ComponentModel.IContainer components = null;

		private System.Windows.Forms.ComboBox cmbValues;
		private System.Windows.Forms.Label lblName;
		private System.Windows.Forms.Button btnCancel;
		private System.Windows.Forms.Button btnOK;
		private System.Windows.Forms.CheckBox chkRaw;
		private System.Windows.Forms.Label lblUnit;
		private System.Windows.Forms.TextBox valueEdit;

		protected override void Dispose(bool disposing)
		{
			if (disposing && components != null) components.Dispose();
			base.Dispose(disposing);
		}

		private void InitializeComponent()
		{
			this.cmbValues = new System.Windows.Forms.ComboBox();
			this.lblName = new System.Windows.Forms.Label();
			this.btnCancel = new System.Windows.Forms.Button();
			this.btnOK = new System.Windows.Forms.Button();
			this.chkRaw = new System.Windows.Forms.CheckBox();
			this.lblUnit = new System.Windows.Forms.Label();
			this.valueEdit = new System.Windows.Forms.TextBox();
			this.SuspendLayout();
			// 
			// cmbValues
			// 
			this.cmbValues.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
			this.cmbValues.FormattingEnabled = true;
			this.cmbValues.Location = new System.Drawing.Point(143, 27);
			this.cmbValues.Name = "cmbValues";
			this.cmbValues.Size = new System.Drawing.Size(214, 21);
			this.cmbValues.TabIndex = 0;
			// 
			// lblName
			// 
			this.lblName.AutoSize = true;
			this.lblName.Location = new System.Drawing.Point(22, 30);
			this.lblName.Name = "lblName";
			this.lblName.Size = new System.Drawing.Size(63, 13);
			this.lblName.TabIndex = 5;
			this.lblName.Text = "[prop name]";
			// 
			// btnCancel
			// 
			this.btnCancel.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right)));
			this.btnCancel.DialogResult = System.Windows.Forms.DialogResult.Cancel;
			this.btnCancel.Location = new System.Drawing.Point(270, 68);
			this.btnCancel.Name = "btnCancel";
			this.btnCancel.Size = new System.Drawing.Size(75, 23);
			this.btnCancel.TabIndex = 3;
			this.btnCancel.Text = "Cancel";
			this.btnCancel.UseVisualStyleBackColor = true;
			// 
			// btnOK
			// 
			this.btnOK.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right)));
			this.btnOK.Location = new System.Drawing.Point(189, 68);
			this.btnOK.Name = "btnOK";
			this.btnOK.Size = new System.Drawing.Size(75, 23);
			this.btnOK.TabIndex = 2;
			this.btnOK.Text = "OK";
			this.btnOK.UseVisualStyleBackColor = true;
			this.btnOK.Click += new System.EventHandler(this.btnOK_Click);
			// 
			// chkRaw
			// 
			this.chkRaw.AutoSize = true;
			this.chkRaw.Location = new System.Drawing.Point(25, 72);
			this.chkRaw.Name = "chkRaw";
			this.chkRaw.Size = new System.Drawing.Size(102, 17);
			this.chkRaw.TabIndex = 4;
			this.chkRaw.Text = "Show raw value";
			this.chkRaw.UseVisualStyleBackColor = true;
			this.chkRaw.CheckedChanged += new System.EventHandler(this.chkRaw_CheckedChanged);
			// 
			// lblUnit
			// 
			this.lblUnit.AutoSize = true;
			this.lblUnit.Location = new System.Drawing.Point(140, 9);
			this.lblUnit.Name = "lblUnit";
			this.lblUnit.Size = new System.Drawing.Size(54, 13);
			this.lblUnit.TabIndex = 6;
			this.lblUnit.Text = "[prop unit]";
			// 
			// valueEdit
			// 
			this.valueEdit.Location = new System.Drawing.Point(235, 42);
			this.valueEdit.Name = "valueEdit";
			this.valueEdit.Size = new System.Drawing.Size(69, 20);
			this.valueEdit.TabIndex = 1;
			this.valueEdit.VisibleChanged += new System.EventHandler(this.valueEdit_VisibleChanged);
			// 
			// PropertyEditDialog
			// 
			this.AcceptButton = this.btnOK;
			this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
			this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
			this.CancelButton = this.btnCancel;
			this.ClientSize = new System.Drawing.Size(368, 105);
			this.Controls.Add(this.cmbValues);
			this.Controls.Add(this.valueEdit);
			this.Controls.Add(this.lblUnit);
			this.Controls.Add(this.chkRaw);
			this.Controls.Add(this.btnCancel);
			this.Controls.Add(this.btnOK);
			this.Controls.Add(this.lblName);
			this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
			this.MaximizeBox = false;
			this.MinimizeBox = false;
			this.MinimumSize = new System.Drawing.Size(318, 27);
			this.Name = "PropertyEditDialog";
			this.ShowInTaskbar = false;
			this.StartPosition = System.Windows.Forms.FormStartPosition.CenterParent;
			this.Text = "Change value";
			this.ResumeLayout(false);
			this.PerformLayout();

		}
		#endregion
	}
}
