namespace GALRALIX.X3E
{
    /// <summary>
    /// This intreface represents the settings manager of the plugin
    /// </summary>
    public interface IX3SettingsManager
    {
        /// <summary>
        /// Adds a settings page
        /// </summary>
        void AddPage(string path, IX3SettingsPage page);
        /// <summary>
        /// Adds a settings page
        /// </summary>
        void AddPage(string path, string pageName);
        /// <summary>
        /// Remove a settings page
        /// </summary>
        bool RemovePage(string path);

        /// <summary>
        /// Gets or sets whether the page name will be shown in bold
        /// </summary>
        bool pageNameInBold { get; set; }

        /// <summary>
        /// Gets or sets the page name. Whether it is shown in bold is set separately through
        /// pageNameInBold.
        /// </summary>
        string pageName { get; set; }

        /// <summary>
        /// Gets the plugin class
        /// </summary>
        IX3ComponentInfo plugin { get; }
        /// <summary>
        /// Gets the settings class
        /// </summary>
        Settings settings { get; }
    }
}
