using System;
using System.Collections.Generic;
using System.Windows.Forms;
using GALRALIX.X3E.ObjectProperties;
using GALRALIX.X3E.TObjects;
using System.IO;
using GALRALIX.X2Core.StringResources;

namespace GALRALIX.X3E.TFileEditor
{
	/// <summary>
	/// settings selects whether Filter matches the object's ID or its name.
	/// </summary>
	interface ITFileFilter
	{
		FilterSettings settings
		{
			get;
			set;
		}

		bool Filter(TObject o);
	}

	enum FilterSettings
	{
		id,
		name
	}

	interface ITFileViewInstance
	{
		/// <summary>
		/// Loads the TFile data from the stream.
		/// </summary>
		/// <param name="fileName">File name of the path name.</param> 
		TObjectList<TObject> LoadFile(string fileName, Stream stream);

		/// <summary>
		/// Save the TFile to the given stream.
		/// </summary>
		/// <param name="name">File name of the path name.</param> 
		void SaveFile(string name, Stream stream);

		/// <summary>
		/// Called when an object gets selected.
		/// </summary>
		void OnObjectSelected(TObject o);

		/// <summary>
		/// Called after creation with the hosting view.
		/// </summary>
		void OnCreated(ITFileViewHost host);

		/// <summary>
		/// This function controls what goes in the grid name column.
		/// Mainly used for filtering
		/// </summary>
		string GetObjectName(TObject o);

		/// <summary>
		/// For the grouping combobox.
		/// </summary>
		List<GroupingInfo> GetGroupingInfo();

		string GetObjectGroup(TObject o, string groupID);

		/// <summary>
		/// Create new object
		/// </summary>
		TObject CreateNewObject(int where);

		/// <summary>
		/// Delete object
		/// </summary>
		void DeleteObject(TObject o);

		bool CanPasteObject(TObject o);

		TObject PasteObject(TObject o, int where);
	}

	/// <summary>
	/// A view is picked by file name through CanLoadFile; CreateInstance gives a new view each
	/// time.
	/// </summary>
	interface ITFileViewDescriptor
	{
		bool CanLoadFile(string fileName);
		ITFileViewInstance CreateInstance();
	}

	interface ITFileViewHost
	{
		/// <summary>
		/// Version of the loaded object list; new and pasted objects should match it.
		/// </summary>
		int fileVersion { get; }
		SettingsKey pluginKey { get; }
		IX3Editor editor { get; }
		bool dirty { get; set; }
		/// <summary>
		/// Text that views hand to their writer to start a saved file.
		/// </summary>
		string fileStartingComment { get; }
		MenuStrip mainMenu { get; }

		void ObjectChanged();

		/// <summary>
		/// Check to make sure the given UNIQUE ID is valid
		/// </summary>
		/// <param name="obj">TObject being checked</param>
		/// <param name="id">The ID to check.</param>
		void CheckUniqueID(TObject obj, string id);

		/// <summary>
		/// Only one filter per host, and it must be a Control; otherwise this throws.
		/// </summary>
		void RegisterFilter(ITFileFilter filter);
		/// <summary>
		/// Call when filter input changes so the list is filtered again.
		/// </summary>
		void FilterChanged();
	}
}
