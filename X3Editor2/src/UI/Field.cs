/*
 * Reads the trimmed text of WinForms controls and turns it into an int, float, double or string.
 * It throws InvalidFieldValueException, which carries the offending control, when the text is
 * empty and empty is not allowed, when it fails the Conversion check, or when an optional callback
 * rejects the value. Each public getter goes through the GetFieldValue overload that builds a
 * type-mismatch message from the field name. It then runs the callback, and a false result goes
 * through ThrowOutOfRange. A caller can use SetFocusToControl on the caught exception to return
 * the user to the bad field.
 */
using System;
using System.Windows.Forms;
using System.Globalization;

namespace GALRALIX.UI {
	public class InvalidFieldValueException : ApplicationException {
		/// <summary>
		/// Kept so SetFocusToControl can move focus back to the field whose value failed.
		/// </summary>
		Control m_control;
		public Control control {
			get {return m_control;}
		}
		public InvalidFieldValueException(Control ctl,string message) : base(message) {
			m_control = ctl;
		}
		public void SetFocusToControl(){
			Field.SetFocus(m_control);
		}
	}
	public static class Field {
		/// <summary>
		/// A callback gets the parsed value and returns false to reject it, setting message to the
		/// reason that ThrowOutOfRange embeds in the error text.
		/// </summary>
		public delegate bool  IntCallback (Control ctl,int data, ref string message );
 		public delegate bool  FloatCallback (Control ctl,float data, ref string message );
 		public delegate bool  DoubleCallback (Control ctl,double data, ref string message );
 		public delegate bool  StringCallback (Control ctl,string data, ref string message );
		/// <summary>
		/// Public and settable; {0} receives the field name and {1} receives "string" or "numeric".
		/// </summary>
		public static string WRONG_TYPE_MESSAGE = "Field {0} must contain {1} value.";
		public static string INVALID_VALUE_MESSAGE = "Field {0} contains invalid value:\n\n{1}";
			
		public static void SetFocus(Control ctl) {
			ctl.Focus();
			// For text boxes the whole text is selected after focusing, so typing replaces the
			// rejected value.
			if (ctl is TextBoxBase) {
				TextBoxBase _ctl = (TextBoxBase)ctl;
				_ctl.SelectionStart = 0;
				_ctl.SelectionLength = _ctl.Text.Length; 
			}
		} 
			
		static object GetFieldValue(string field,Control ctl,TypeCode retType,bool allowEmpty){
			string tn;
			if (retType == TypeCode.String) tn = "string";
			else tn = "numeric";
			string m=String.Format(WRONG_TYPE_MESSAGE,field,tn);
			return GetFieldValue(ctl,retType,allowEmpty,m);
			
		}
		static object GetFieldValue(Control ctl,TypeCode retType,bool allowEmpty,string message){
			object res = null;
			// Surrounding whitespace is dropped before the checks and parsing, so a field holding
			// only spaces counts as empty.
			string strValue = ctl.Text.Trim();
			switch(retType) {
				case TypeCode.Int32 :
					// With allowEmpty set, an empty Int32 field yields 0 instead of an error.
					if (allowEmpty && strValue.Length==0) res = 0;
					else if (Conversion.IsInteger(strValue)) res = Int32.Parse(strValue);
					break;
				case TypeCode.Single:
					if (allowEmpty && strValue.Length==0) res = 0.0;
					else if (Conversion.IsNumeric(strValue)) res = Single.Parse(strValue,NumberStyles.Float);
					break;
				case TypeCode.Double:
					if (allowEmpty && strValue.Length==0) res = 0.0;
					else if (Conversion.IsNumeric(strValue)) res = Double.Parse(strValue,NumberStyles.Float);
					break;
				case TypeCode.String:
					// Equivalent to accepting any non-empty text, and empty text only when
					// allowEmpty is set.
					if (!allowEmpty && strValue.Length>0 || allowEmpty) res = strValue;
					break;
					
			}
			// A null result covers every failure path, including a TypeCode the switch does not
			// handle.
			if (res == null) {
				throw new InvalidFieldValueException(ctl,message);
			}
			return res;
			
		}
		static void ThrowOutOfRange(Control ctl,string field,string msg){
			// For field "Age" and msg "must be positive" this gives "Field Age contains invalid
			// value:\n\nmust be positive".
			msg = String.Format(INVALID_VALUE_MESSAGE,field,msg);
			throw new InvalidFieldValueException(ctl,msg);
		}
		public static int GetIntValue(string fieldName,Control ctl,bool allowEmpty){
			return GetIntValue(fieldName,ctl,allowEmpty,null);
		}	
		
		public static int GetIntValue(string fieldName,Control ctl,bool allowEmpty,IntCallback callback) {
			int res = (int)GetFieldValue(fieldName,ctl,TypeCode.Int32,allowEmpty);
			if (callback!=null) {
				string msg = null;
				if (!callback(ctl,res,ref msg)) ThrowOutOfRange(ctl,fieldName,msg);
			}
			return res;
		}
		
		
		public static float GetFloatValue(string fieldName,Control ctl,bool allowEmpty){
			return GetFloatValue(fieldName,ctl,allowEmpty,null);
		}
		public static float GetFloatValue(string fieldName,Control ctl,bool allowEmpty,FloatCallback callback) {
			// The value is parsed as Double and then narrowed with Convert.ToSingle, so the Single
			// branch of GetFieldValue is not reached from here.
			float res = Convert.ToSingle(GetFieldValue(fieldName,ctl,TypeCode.Double,allowEmpty));
			if (callback!=null){
				string msg = null;
				if (!callback(ctl,res,ref msg)) ThrowOutOfRange(ctl,fieldName,msg);
			}
			return res;
		}
		public static double GetDoubleValue(string fieldName,Control ctl,bool allowEmpty){
			return GetDoubleValue(fieldName,ctl,allowEmpty,null);
		}
		public static double GetDoubleValue(string fieldName,Control ctl,bool allowEmpty,DoubleCallback callback) {
			double res = (double)GetFieldValue(fieldName,ctl,TypeCode.Double,allowEmpty);
			if (callback!=null){
				string msg = null;
				if (!callback(ctl,(double)res,ref msg)) ThrowOutOfRange(ctl,fieldName,msg);
			}
			return res;
		}
		public static string GetStringValue(string fieldName,Control ctl,bool allowEmpty){
			return GetStringValue(fieldName,ctl,allowEmpty,null);
		}
		public static string GetStringValue(string fieldName,Control ctl,bool allowEmpty,StringCallback callback) {
			string res = (string)GetFieldValue(fieldName,ctl,TypeCode.String,allowEmpty);
			if (callback!=null) {
				string msg = null;
				if (!callback(ctl,res,ref msg)) ThrowOutOfRange(ctl,fieldName,msg);
			}
			return res;
		}
		
	}
}
