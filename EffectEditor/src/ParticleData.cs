/*
 * Holds the particle data that the effect editor edits: a list of generators, each owning emitters
 * with fixed fields plus free name/value properties. Cloning goes deep through that tree, so a
 * copied generator shares no emitters or properties with the original. DynamicProperties handles
 * how the free properties are typed and labelled.
 */
using System;
using System.Collections.Generic;
using System.Text;

using GALRALIX.X3E.ObjectProperties;

namespace GALRALIX.X3E.EffectEditor
{
	internal struct Vector3
	{
		public float x, y, z;

		public Vector3(float x, float y, float z)
		{
			this.x = x;
			this.y = y;
			this.z = z;
		}

		public Vector3 Normalize()
		{
			float length = (float)Math.Sqrt(x * x + y * y + z * z);
			// A zero vector is returned unchanged, which avoids a division by zero. For example,
			// (3, 0, 4) has length 5 and becomes (0.6, 0, 0.8).
			return length == 0 ? this : new Vector3(x / length, y / length, z / length);
		}
	}

	internal struct UVCoordinates
	{
		public float u, v;

		public UVCoordinates(float u, float v)
		{
			this.u = u;
			this.v = v;
		}
	}

	internal class ParticleList : List<ParticleGenerator>
	{
		public int version;
	}

	internal class ParticleGenerator : GALRALIX.X3E.ToolCommon.ListObject<ParticleGenerator>
	{
		public enum Flags
		{
			none
		}

		public Flags flags;
		public string comment;
		public int descriptionID;
		public List<ParticleEmitter> emitters = new List<ParticleEmitter>();

		public override string name
		{
			// The list shows the generator by its comment, because ListObject.ToString returns
			// name.
			get { return comment; }
			set { comment = value; }
		}

		public override object CloneObject()
		{
			ParticleGenerator clone = (ParticleGenerator)MemberwiseClone();
			// MemberwiseClone alone would share the emitters list, so each emitter is cloned as
			// well.
			clone.emitters = emitters.ConvertAll(e => e.Clone());
			return clone;
		}
	}

	internal class ParticleEmitter
	{
		[Flags]
		public enum Flags
		{
			PEDF_NOFLAG = 0,
			PEDF_2D = 1,
			PEDF_TRAIL = 2,
			twoDimensional = PEDF_2D,
			trail = PEDF_TRAIL
		}

		public class Property
		{
			public string name;
			public object value;
		}

		public Flags flags;
		public int index;
		public int materialID;
		public UVCoordinates uv1, uv2;
		public float density;
		public float randomVariation;
		public Vector3 direction;
		public int speedMin, speedMax;
		public int lifetime;
		public int sizeMin, sizeMax;
		public Dictionary<string, Property> properties = new Dictionary<string, Property>();

		public ParticleEmitter Clone()
		{
			ParticleEmitter clone = (ParticleEmitter)MemberwiseClone();
			// The clone gets its own dictionary and new Property objects, so renaming or
			// reassigning a property does not affect the original. The value references themselves
			// are copied as they are.
			clone.properties = new Dictionary<string, Property>();
			foreach (Property p in properties.Values)
				clone.properties.Add(p.name, new Property { name = p.name, value = p.value });
			return clone;
		}
	}

	/// <summary>
	/// The emitter's "name: value" properties. Their names are not listed anywhere, so every value is kept as text.
	/// </summary>
	internal static class DynamicProperties
	{
		public static ObjectPropertyType GetValueTypeFromName(string name)
		{
			// The name is not read: every dynamic property is typed as String.
			return ObjectPropertyType.String;
		}

		// "sizeScale" or "SIZE_SCALE" -> "Size scale"
		public static string GetNicePropertyName(string name)
		{
			StringBuilder sb = new StringBuilder();
			for (int i = 0; i < name.Length; i++)
			{
				char c = name[i];
				if (c == '_')
					c = ' ';
				else if (i > 0 && char.IsUpper(c) && char.IsLower(name[i - 1]))
					sb.Append(' ');
				// Only the very first character is upper-cased and all the others are lowered.
				sb.Append(sb.Length == 0 ? char.ToUpper(c) : char.ToLower(c));
			}
			return sb.ToString();
		}
	}
}
