/*
 * Holds user-defined external tools and persists them under a CustomTools settings key of the
 * current user. Save deletes every existing subkey and then rewrites each tool under a subkey
 * named by its list index. Load reads each subkey back through LoadTool and appends the result.
 * Tool.LoadIcon builds a multi-image icon from either the tool's own command file or a separate
 * icon file.
 */
using System;
using System.Collections.Generic;
using GALRALIX.Drawing;
using System.Drawing;

namespace GALRALIX.X3E
{
    class Tool
    {
        public string name;
        public string command;
        public string parameters;
        public string workingDirectory;
        public ToolIconSource iconSource;
        public string externalIconPath;
        public int iconIndex;
        public bool showInToolbar;

        public MultiIcon LoadIcon()
        {
            string file;
            // With the buildIn source the icon is read from the command file itself; otherwise
            // externalIconPath is used, with the same iconIndex in both cases.
            if (iconSource == ToolIconSource.buildIn)
                file = command;
            else
                file = externalIconPath;
            MultiIcon icon = new MultiIcon();
            Icon i = ImageExtractor.LoadIcon(file, iconIndex, false);
            // Each icon found is copied into a bitmap and then disposed, and a null from either
            // call is skipped; if no image was found, the method returns null rather than an empty
            // icon.
            if (i != null)
            {
                icon.Add(i.ToBitmap());
                i.Dispose();
            }
            i = ImageExtractor.LoadIcon(file, iconIndex, true);
            if (i != null)
            {
                icon.Add(i.ToBitmap());
                i.Dispose();
            }

            if (icon.ImageCount <= 0)
                return null;

            return icon;
        }
    }

    class CustomTools : List<Tool>
    {
        public void Save()
        {
            SettingsKey root = Program.settings.currentUserRoot.CreateSubKey("CustomTools");
            // Old entries are deleted first, so saving a shorter list leaves no stale
            // higher-numbered tools behind.
            foreach (string keyname in root.GetSubKeyNames())
                root.DeleteSubKey(keyname);
            int index = 0;
            foreach (Tool tool in this)
                SaveTool(index++, root, tool);
            root.Close();
        }

        private void SaveTool(int index, SettingsKey parent, Tool tool)
        {
            SettingsKey root = parent.CreateSubKey(index.ToString());
            root.SetValue("Name", tool.name);
            root.SetValue("Command", tool.command);
            root.SetValue("Parameters", tool.parameters);
            root.SetValue("WorkingDirectory", tool.workingDirectory);
            root.SetValue("IconSource", tool.iconSource.ToString());
            root.SetValue("ExternalIconPath", tool.externalIconPath);
            root.SetValue("IconIndex", tool.iconIndex);
            root.SetValue("ShowInToolbar", tool.showInToolbar ? 1 : 0);
            root.Close();
        }

        public void Load()
        {
            SettingsKey toolsRoot = Program.settings.currentUserRoot.OpenSubKey("CustomTools");
            if (toolsRoot == null)
                return;
            // The list is not cleared first, so calling Load twice appends duplicates; tools are
            // added in the order GetSubKeyNames returns, not by parsing the numeric names.
            foreach (string toolName in toolsRoot.GetSubKeyNames())
            {
                SettingsKey root = toolsRoot.OpenSubKey(toolName);
                Add(LoadTool(root));
                root.Close();
            }
            toolsRoot.Close();
        }

        private Tool LoadTool(SettingsKey root)
        {
            Tool tool = new Tool();
            tool.name = root.GetStringValue("Name");
            tool.command = root.GetStringValue("Command");
            tool.parameters = root.GetStringValue("Parameters");
            tool.workingDirectory = root.GetStringValue("WorkingDirectory");
            // A missing IconSource falls back to buildIn; the stored name is parsed
            // case-insensitively, and an unknown name makes Enum.Parse throw.
            tool.iconSource = (ToolIconSource)Enum.Parse(typeof(ToolIconSource), root.GetStringValue("IconSource", ToolIconSource.buildIn.ToString()), true);
            tool.externalIconPath = root.GetStringValue("ExternalIconPath");
            tool.iconIndex = root.GetIntValue("IconIndex");
            tool.showInToolbar = root.GetIntValue("ShowInToolbar") == 0 ? false : true;
            return tool;
        }
    }
}
