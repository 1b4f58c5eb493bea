/*
 * Interfaces shared by template definitions and loaded instances, plus the enum that selects how a
 * value is read and written.
 */
using System;
using GALRALIX.X2Core.Text;

namespace GALRALIX.X3E.TDebugger
{
	internal interface IDefinition
	{
		string description {get;}
		string debugName {get;}
	}

	internal interface IInstance
	{
		string description {get;}
		int index {get; set;}
		Object	parent {get; set;}
	}

	internal enum ValueDefinitionType
	{
		value = 0,
		token = 1,
	}
}
