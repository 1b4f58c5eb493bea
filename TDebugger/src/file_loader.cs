/*
 * Fills an Object tree from a text file by walking a template definition in order. Each value
 * definition consumes one token and converts it to the value's type, and each nested object
 * definition recurses, possibly repeatedly. Load makes a fresh loader per call, opens the file
 * with code page 1250 and returns failures in the Result instead of throwing.
 */
using System;
using System.Text;
using System.IO;
using System.Globalization;
using GALRALIX.Text;
using GALRALIX.X3E.ObjectProperties;

namespace GALRALIX.X3E.TDebugger
{
	internal class FileLoader : X2Core.Text.TextLoader, IDisposable
	{
		#region Nested struct(s)

		public struct Result
		{
			public Object obj;
			public Exception exception;
		}

		#endregion

		#region Static method(s)

		public static Result Load(string fileName, Template tpl)
		{
			FileLoader loader = new FileLoader();
			return loader.InternalLoad(fileName, tpl);
		}

		#endregion

		#region Method(s)

		private Result InternalLoad(string fileName, Template tpl)
		{
			Result r = new Result();

			r.obj = new Object(tpl);
			r.obj.description = Path.GetFileName(fileName);

			// Load file
			stream = new X2Core.Text.Tokenizer(tpl.parseFlags);
			using(Stream s = X2Core.X2FD.File.Open(fileName))
			{
				stream.Open(s, Encoding.GetEncoding(1250));
				try
				{
					// Anything thrown while parsing lands in r.exception, and r.obj keeps whatever
					// was added before the failure.
					Load(r.obj, tpl);
				}
				catch(Exception e)
				{
					r.exception = e;
				}
				finally
				{
					stream.Close();
				}
			}

			return r;
		}

		private void Load(Object obj, ObjectDefinition definition)
		{
			// One counter numbers both values and nested items of this object, so an index is a
			// position among all children, not among one kind.
			int valueIndex = 0;

			foreach(IDefinition def in definition)
			{
				try
				{
					if (def is ValueDefinition)
					{
						ValueDefinition valueDef = (ValueDefinition)def;
						Value val = new Value(valueDef);
						val.index = valueIndex;

						string s = null;

						switch(valueDef.definitionType)
						{
							case ValueDefinitionType.value:
								s = LoadIdent(valueDef.description);
								break;
							case ValueDefinitionType.token:
								s = LoadVal(valueDef.description, true);
								break;
							default:
								throw new ArgumentException(string.Format("Uknown value type:{0}.", valueDef.definitionType));
						}

						// Convert

						// Numbers
						try
						{
							if (val.valueType == ObjectPropertyType.integer)
							{
								int i;
								if (!Conversion.TryParseInt(s, out i))
									throw new FormatException("Invalid numeric value");
								val.value = i;
							}
							else if (val.valueType == ObjectPropertyType.real)
								val.value = double.Parse(s, CultureInfo.InvariantCulture);
							else
								val.value = s;
						}
						catch(Exception e)
						{
							// stream.previous is passed so the error points at the token just
							// read.
							throw TextLoaderException.Make(stream.previous, "Error converting value '{0}' to {1}:\n\n{2}", s, val.valueType, e.Message);
						}

						// Add to collection
						obj.Add(val);
						valueIndex++;
					}
					else if (def is ObjectDefinition)
					{
						ObjectDefinition itemDef = (ObjectDefinition)def;

						// Read repetition:
						int rep = 1;
						// A null repeat or a false bool gives one item and true reads until end of
						// file. A numeric string such as "3" gives three. Any other string names a
						// value loaded earlier in this same object, so a count property read as 5
						// yields five items.
						if (itemDef.repeat == null)
							rep = 1;
						else if (itemDef.repeat is bool && (bool)itemDef.repeat)
							rep = int.MaxValue;
						else if (itemDef.repeat is string)
						{
							if (Conversion.IsInteger(itemDef.repeat))
								rep = Convert.ToInt32(itemDef.repeat);
							else
							{
								Value pkg = obj.values[(string)itemDef.repeat];
								if (pkg == null)
									throw new ApplicationException(string.Format("Parent object {0} (idx {1}) does not define property '{2}' registered as repeat variable.", obj.description, obj.index, itemDef.repeat));
								if (!Conversion.IsInteger(pkg.value))
									throw new ArgumentException(string.Format("Property '{0}' in object {1} (idx {2}) registered as repeat variable does not contain numeric value.", itemDef.repeat, obj.description, obj.index));
								rep = Convert.ToInt32(pkg.value);
							}
						}

						for(int i=0; i<rep; i++)
						{
							Object item = new Object(itemDef);
							item.index = valueIndex++;

							Load(item, itemDef);
							obj.Add(item);

							// End of file is checked only after an item is loaded, so an
							// open-ended repeat always attempts at least one item.
							if (rep == int.MaxValue && eof)
								break;
						}
					}
					else
						throw new ArgumentException(string.Format("Uknown object type encountered in {0}: {1}.", definition.GetType().FullName, def.GetType().FullName));
				}
				catch(Exception e)
				{
					// The index shown is the running counter at failure time, which for a repeated
					// object is already past the failing item. Nested failures wrap each other, so
					// the message gains one prefix per level.
					throw new ApplicationException(string.Format("Error while loading object '{0}' (index {1}):\n\n{2}", (def.debugName == null || def.debugName.Length == 0) ? "<unnamed>" : def.debugName, valueIndex, e.Message), e);
				}
			}
		}

		#endregion
	}
}
