/*
 * While enabled, collects .bob files produced by extract operations and hands each one to a
 * BodCompiler plugin once its copy finishes. OnFileCopyStart remembers the destination when it
 * ends in .bob. OnFileCopyEnd moves to the UI thread, creates the plugin on first need, and sends
 * it an append command with that path. The plugin is dropped when the whole operation ends, when
 * it closes, or when an append fails, so the next extract creates a fresh one.
 */
using System;
using System.Windows.Forms;
using GALRALIX;
using GALRALIX.X3E;
using GALRALIX.IO;

namespace GALRALIX.X3E.CatManager
{
	class PostProcessFilter : IDisposable
	{
		FileOperations m_fileOps;
		IX3Editor m_editor;
		public bool enabled;
		string m_lastFile;
		PluginInstance m_bc;
		bool m_bcCreated;

		public PostProcessFilter(FileOperations ops, IX3Editor editor)
		{
			m_fileOps = ops;
			m_editor = editor;

			m_fileOps.FileCopyStart += OnFileCopyStart;
			m_fileOps.FileCopyEnd += OnFileCopyEnd;
			m_fileOps.AsyncOperationStart += OnOperationStart;
			m_fileOps.AsyncOperationEnd += OnOperationEnd;
		}

		public void Dispose()
		{
			m_fileOps.FileCopyStart -= OnFileCopyStart;
			m_fileOps.FileCopyEnd -= OnFileCopyEnd;
			m_fileOps.AsyncOperationStart -= OnOperationStart;
			m_fileOps.AsyncOperationEnd -= OnOperationEnd;
		}

		void OnOperationStart(FileOperations.OperationType operation)
		{
		}
		
		void OnOperationEnd(FileOperations.OperationType operation)
		{
			ReleaseBC();
		}

		void OnFileCopyStart(FileOperations.OperationType operation, string source, string destination)
		{
			if(!enabled || operation != FileOperations.OperationType.extract)
				return;

			// Creation was already tried in this operation and gave no plugin, so no more files
			// are queued until ReleaseBC resets the flag.
			if(m_bcCreated && m_bc == null)
				return;

			var extension = System.IO.Path.GetExtension(destination);
			if(string.Compare(extension, ".bob", true) == 0)
			{
				m_lastFile = destination;
				return;
			}

			// Any other file clears the remembered path, so its copy end sends nothing.
			m_lastFile = null;
		}

		void OnFileCopyEnd(FileOperations.OperationType operation, string source, string destination)
		{
			if(!enabled || operation != FileOperations.OperationType.extract)
				return;
			// the plugin is created and fed on the UI thread, not on the copy worker
			if(m_fileOps.control.InvokeRequired)
			{
				m_fileOps.control.Invoke(new FileOperations.CopyFileHandler(OnFileCopyEnd), operation, source, destination);
				return;
			}

			if(m_lastFile == null)
				return;

			if(!m_bcCreated)
				CreateBC();
			if(m_bc == null)
				return;

			try
			{
				m_bc.DoCommand("append", m_lastFile);
			}
			catch(Exception e)
			{
				MessageBox.Show(string.Format("Error dispatching command to {0}:\n{1}", m_bc.pluginName, e.Message),
								m_editor.plugin.pluginName, MessageBoxButtons.OK, MessageBoxIcon.Error);
				ReleaseBC();
			}

			m_lastFile = null;
		}

		void CreateBC()
		{
			m_bc = m_editor.CreatePlugin("BodCompiler");
			// Set even when creation fails, so CreatePlugin is not retried for each later file.
			m_bcCreated = true;
			if(m_bc == null)
				return;
			m_bc.Closed += OnBCClosed;
			m_editor.Activate();

			try
			{
				m_bc.DoCommand("mode", "decompile");
			}
			catch(Exception e)
			{
				MessageBox.Show(string.Format("Error sending command to {0}:\n{1}", m_bc.pluginName, e.Message),
								m_editor.plugin.pluginName, MessageBoxButtons.OK, MessageBoxIcon.Error);
			}
		}

		void OnBCClosed()
		{
			ReleaseBC();
		}

		void ReleaseBC()
		{
			if(m_bc != null)
				m_bc.Closed -= OnBCClosed;
			m_bc = null;
			m_bcCreated = false;
		}
	}
}
