/*
 * Registers the 3D viewer plug-in with the editor, giving its ID, name, description, the open
 * feature and four file types (.bob, .bod, .pbb, .pbd). It hands out a MainWindow as the plug-in
 * instance, and the attribute lets the X3Editor2.Tests assembly see internal types.
 */
using System.Runtime.CompilerServices;

[assembly: InternalsVisibleTo("X3Editor2.Tests")]

namespace GALRALIX.X3E.ThreeDeeViewer
{
	/// <summary>3D viewer plug-in descriptor.</summary>
	public class ThreeDeeViewerDescriptor : IX3EditorPluginDescriptor
	{
		/// <summary>
		/// Both members are explicit interface implementations, so they can only be reached through
		/// IX3EditorPluginDescriptor.
		/// </summary>
		void IX3EditorPluginDescriptor.Register(IX3PluginRegistration registration)
		{
			registration.pluginID = "3dviewer";
			registration.pluginName = "3D Viewer";
			registration.pluginDescription = "Shows models (BOB) and scenes (binary or text BOD).";
			registration.features = PluginFeatures.open;
			registration.supportedFiles.Add(new SupportedFileType("Binary scene or model", new string[] { ".bob" }));
			registration.supportedFiles.Add(new SupportedFileType("Text scene", new string[] { ".bod" }));
			registration.supportedFiles.Add(new SupportedFileType("Compressed binary scene or model", new string[] { ".pbb" }));
			registration.supportedFiles.Add(new SupportedFileType("Compressed text scene", new string[] { ".pbd" }));
		}

		IX3EditorPlugin IX3EditorPluginDescriptor.CreatePlugin()
		{
			// Each call builds a new window.
			return new MainWindow();
		}
	}
}
