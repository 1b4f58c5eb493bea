/*
 * Describes a named property of a game object and, through ObjectValue, a value of that property.
 * ObjectPropertyUnit holds the stored type, an optional translated type and unit names, and
 * ObjectProperty wraps a name with one unit. Both compare by content through their == operators,
 * which Equals also uses. ObjectValue either keeps a plain value or binds to a public property or
 * field of another object by reflection, reading it live and converting assigned values to the
 * member's type.
 */
using System;
using System.Reflection;

namespace GALRALIX.X3E.ObjectProperties {
	public class ObjectPropertyUnit {
		protected ObjectPropertyType m_type;
		public ObjectPropertyType type { get { return this.m_type; } }

		protected ObjectPropertyType m_translatedType;
		public ObjectPropertyType translatedType { get { return this.m_translatedType; } }

		protected string m_unit;
		public string unitName { get { return this.m_unit; } }

		protected string m_unitLong;
		public string unitLongName { get { return this.m_unitLong; } }

		protected bool m_isTranslated = false;
		public bool isTranslated { get { return this.m_isTranslated; } }

		/// <summary>
		/// Leaves translatedType at its enum default and isTranslated false; every other
		/// constructor marks the unit as translated.
		/// </summary>
		public ObjectPropertyUnit(ObjectPropertyType type) {
			this.m_type = type;
		}

		public ObjectPropertyUnit(ObjectPropertyType type, ObjectPropertyType translatedType) {
			this.m_type = type;
			this.m_translatedType = translatedType;
			this.m_isTranslated = true;
		}

		public ObjectPropertyUnit(ObjectPropertyType type, ObjectPropertyType translatedType, string unit) {
			this.m_type = type;
			this.m_translatedType = translatedType;
			this.m_isTranslated = true;

			this.m_unit = unit;
		}
		public ObjectPropertyUnit(ObjectPropertyType type, ObjectPropertyType translatedType, 
			string unit, string unitLong) 
		{
			this.m_type = type;
			this.m_translatedType = translatedType;
			this.m_isTranslated = true;

			this.m_unit = unit;
			this.m_unitLong = unitLong;
		}
		
		public static bool operator==(ObjectPropertyUnit a, ObjectPropertyUnit b) {
			// The casts to object avoid calling this operator again; two nulls are equal, one null
			// against an instance is not.
			if ((object)a == null || (object)b == null) return (object)a == (object)b;
			// unitLongName is not compared, so units differing only in long name are equal.
			return a.type == b.type && a.translatedType == b.translatedType && a.unitName == b.unitName;
		}
		public static bool operator!=(ObjectPropertyUnit a, ObjectPropertyUnit b) {
			return !(a == b);
		}
		public override bool Equals(object obj) {
			if (obj is ObjectPropertyUnit) {
				return this == (ObjectPropertyUnit)obj;
			} else {
				return base.Equals(obj);
			}
		}

		public override int GetHashCode() {
			return base.GetHashCode();
		}
	}


	/// <summary>
	/// A property of the X-game object.
	/// </summary>
	public class ObjectProperty {
		protected string m_name;
		protected ObjectPropertyUnit m_unit;

		public ObjectPropertyUnit unit {
			get { return m_unit; }
		}
	
		
		public string name {
			get { return this.m_name; } 
		}

		public ObjectPropertyType type {
			get { return this.unit.type; } 
		}

		public ObjectPropertyType translatedType {
			get { return this.unit.translatedType; } 
		}
		
		public string unitName {
			get { return this.unit.unitName; }
		}

		public bool isTranslated {
			get { return this.unit.isTranslated; }
		}

		public ObjectProperty(string friendlyName, ObjectPropertyUnit unit) {
			this.m_name = friendlyName;
			this.m_unit = unit;
		}

		public ObjectProperty(string friendlyName) : this(friendlyName, ObjectPropertyType.text) {
		}

		public ObjectProperty(string friendlyName, ObjectPropertyType type) {
			this.m_name = friendlyName;
			this.m_unit = new ObjectPropertyUnit(type);
		}

		public ObjectProperty(string friendlyName, ObjectPropertyType type, ObjectPropertyType translatedType) {
			this.m_name = friendlyName;
			this.m_unit = new ObjectPropertyUnit(type, translatedType);
		}
		public ObjectProperty(string friendlyName, ObjectPropertyType type, ObjectPropertyType translatedType, string unit) {
			this.m_name = friendlyName;
			this.m_unit = new ObjectPropertyUnit(type, translatedType, unit);
		}
	
		public static bool operator !=(ObjectProperty a, ObjectProperty b) {
			return !(a == b);
		}

		public static bool operator ==(ObjectProperty a, ObjectProperty b) {
			if ((object)a == null || (object)b == null) return (object)a == (object)b;
			// Uses the unit operator, so two properties built with separate but matching units
			// compare equal.
			return a.unit == b.unit && a.name == b.name;
		}

		public override bool Equals(object obj) {
			if (obj is ObjectProperty) {
				return this == (ObjectProperty)obj;
			} else {
				return base.Equals(obj);
			}
		}

		public override int GetHashCode() {
			return base.GetHashCode();
		}
	}

	/// <summary>
	/// A value of the object's property
	/// </summary>
	public class ObjectValue : ObjectProperty {
		/// <summary>
		/// Holds the value itself when unbound, or the target object whose member is read and
		/// written when m_memberHandle is set.
		/// </summary>
		private object m_val;
		private MyMemberInfo m_memberHandle;//this can be FieldInfo or PropertyInfo
		public object tag;
		
		private bool gotObjectRef { get { return m_memberHandle != null; } }

		public object value {
			get {
				if (gotObjectRef) {
					return m_memberHandle.GetValue(m_val);
				} else {
					return m_val;
				}
			}
			set {
				if (gotObjectRef) {
					this.SetValue(value);
				} else {
					m_val = value;
				}
			}
		}

		public ObjectValue(ObjectProperty prop, object value) : base(prop.name, prop.unit) {
			// m_memberHandle is still null here, so the setter stores the value directly without
			// conversion.
			this.value = value;
		}
		public ObjectValue(ObjectProperty prop, object obj, string property) : base(prop.name, prop.unit){
			this.m_val = obj;


			// The lookup calls obj.GetType(), so a null obj raises NullReferenceException before
			// the ArgumentException check is reached.
			MemberInfo member = GetMemberHandle(obj, property);
			if (member == null) {
				throw new ArgumentException(string.Format("Cannot find public field or property '{0}.{1}'.", obj.GetType().FullName, property));
			}

			this.m_memberHandle = new MyMemberInfo(member);
		}

		private MemberInfo GetMemberHandle(object obj, string name) {
			Type type = obj.GetType();
			// GetProperty with only a name searches public members; a property is preferred, and a
			// public instance field is tried only when no property matches.
			PropertyInfo prop = type.GetProperty(name);
			FieldInfo field = null;

			if (prop == null) {
				field = type.GetField(name, BindingFlags.Public | BindingFlags.Instance);
			}

			if (prop == null) {
				return field;
			} else {
				return prop;
			}
		}

		private void SetValue(object value) {
			object actualValue;
			// Enums are parsed from the value's string form, so a member name or a numeric string
			// works; anything else goes through Convert.ChangeType, which turns "42" into 42 for
			// an int member.
			if (this.m_memberHandle.valueType.IsEnum) { 
				actualValue = Enum.Parse(m_memberHandle.valueType, value.ToString());
			} else {
				actualValue = Convert.ChangeType(value, m_memberHandle.valueType);
			}

			m_memberHandle.SetValue(m_val, actualValue);
		}

		///<summary>Provides public MemberTypes.Field and MemberTypes.Property members. Uses reflection.</summary>
		private class MyMemberInfo {
			private MemberInfo m_info;

			private PropertyInfo propertyInfo {
				get { return m_info as PropertyInfo; }
			}
			private FieldInfo fieldInfo {
				get { return m_info as FieldInfo; }
			}
			public MyMemberInfo(MemberInfo info) {
				this.m_info = info;
			}
			/// <summary>
			/// The wrapped member is either a PropertyInfo or a FieldInfo, so a null property cast
			/// selects the field path; the null argument means no indexer parameters.
			/// </summary>
			public object GetValue(object obj) {
				return this.propertyInfo == null ? this.fieldInfo.GetValue(obj) : 
					this.propertyInfo.GetValue(obj, null);
			}
			public void SetValue(object obj, object value) {
				if (this.propertyInfo != null) {
					this.propertyInfo.SetValue(obj, value, null);
				} else {
					this.fieldInfo.SetValue(obj, value);
				}
			}
			public Type valueType {
				get { 
					return this.propertyInfo == null ? 
						this.fieldInfo.FieldType : this.propertyInfo.PropertyType;
				}
			}
		}
	}
}
