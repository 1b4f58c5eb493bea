/*
 * Holds two parallel trees: definitions (ValueDefinition fields and ObjectDefinition lists, rooted
 * in a Template with parse flags and an object name) that TemplateParser builds, and instances
 * (Value, Object) that copy descriptive fields from them. Object.Add links each child to its
 * container through parent, and ValueAccessor looks up a direct child Value by name.
 */
using System;
using System.Collections.Generic;

using GALRALIX.X2Core.Text;

namespace GALRALIX.X3E.TDebugger
{
	internal class ValueDefinition : IDefinition
	{
		public string name;
		public ValueDefinitionType definitionType;
		public ObjectProperties.ObjectPropertyType valueType;
		public string description { get; set; }

		/// <summary>
		/// Joins name and quoted description with a space: name "x" and description "count" give "x
		/// 'count'", only one part gives just that part, and neither gives null.
		/// </summary>
		public string debugName {
			get {
				string res = null;
				if (!String.IsNullOrEmpty(name))
					res += name;
				if(!String.IsNullOrEmpty(description)) {
					if (res != null)
						res += " ";
					res += String.Format("'{0}'", description);
				}
				return res;
			}
		}
	}

	internal class ObjectDefinition : List<IDefinition>, IDefinition
	{
		public object repeat;
		public string description { get; set; }

		public string debugName  {
			get { return description; }
		}

	}

	internal class Template : ObjectDefinition
	{
		public Tokenizer.ParseFlags parseFlags;
		public string objectName;
	}

	internal class Value : ValueDefinition, IInstance
	{
		public Object parent { get; set; }

		public object value;

		public int index { get; set; }

		public Value()
		{}

		public Value(ValueDefinition def)
		{
			description = def.description;
			name = def.name;
			definitionType = def.definitionType;
			valueType = def.valueType;
		}
	}

	internal class Object : List<IInstance>, IInstance
	{
		public ValueAccessor values;

		public Object(ObjectDefinition od)
		{
			description = od.description;
			values = new ValueAccessor(this);
		}

		public class ValueAccessor
		{
			List<IInstance> m_list;
			
			public ValueAccessor(List<IInstance> list)
			{
				m_list = list;
			}

			/// <summary>
			/// Linear scan of direct children only: returns the first Value whose name matches
			/// exactly, skips nested Objects, and returns null if none matches.
			/// </summary>
			public Value this[string name]
			{
				get 
				{
					foreach(IInstance i in m_list) {
						if(i is Value) {
							Value val = (Value)i;
							if (val.name == name)
								return val;
						}
					}
					return null;
				}
			}

		}
		public string description { get; set; }

		public int index { get; set; }

		public Object parent { get; set; }

		/// <summary>
		/// This hides List.Add rather than overriding it, so parent is set only when Add is called
		/// through an Object-typed reference.
		/// </summary>
		public void Add(IInstance i)
		{
			base.Add(i);
			i.parent = this;
		}
	}
}
