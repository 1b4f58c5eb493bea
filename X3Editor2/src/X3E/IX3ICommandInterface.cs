namespace GALRALIX.X3E
{
	/// <summary>
	/// Plugins of type FEATURE_COMMANDINTERFACE implement this interface. It is required in order to act as
	/// plugin of the mentioned class, otherwise editor won't recognized them as being capable of providing services.
	/// </summary>
	public interface IPluginInstance : IX3ComponentInfo
	{
		/// <summary>
		/// Run the given command with the specified list of arguments and return the result.
		/// </summary>
		object DoCommand(string command, params object[] args);

		/// <summary>
		/// Windows plugins feature should close all their windows and release all resources.
		/// </summary>
		void Close();
	}

}
