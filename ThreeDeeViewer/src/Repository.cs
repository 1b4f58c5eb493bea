/*
 * Caches models and scenes read from the game file system, keyed by lower-cased name, so each
 * resource is loaded once and all are disposed together. ModelRepository probes a file's type and
 * builds a Model from binary data. SceneRepository loads text or binary scenes, then walks their
 * nodes, pulling multipart sub-scenes through itself and models through the shared
 * ModelRepository. Repository builds and disposes the two stores as a pair.
 */
using System;
using System.Collections;
using System.Diagnostics;
using GALRALIX.X3E.ThreeDeeViewer.Graphics;
using System.Collections.Generic;
using SlimDX.Direct3D9;
using static GALRALIX.X3E.ThreeDeeViewer.Graphics.BinaryLoader;

namespace GALRALIX.X3E.ThreeDeeViewer
{
	class RepositoryBase : IEnumerable, IDisposable
	{
		protected Device m_device;
		protected IX3Editor m_x3;
		/// <summary>
		/// Maps a lower-cased resource name to the loaded object; SceneRepository.Add instead keys
		/// a scene by the scene object itself.
		/// </summary>
		protected Hashtable m_loadedObjects = new Hashtable();


		public RepositoryBase(IX3Editor editor)
		{
			m_x3 = editor;
		}


		/// <summary>
		/// X2 data keeps resources at the archive root; other versions put them under objects, e.g.
		/// v\00012 becomes objects\v\00012.
		/// </summary>
		protected string MakePath(string modelName)
		{
			return (m_x3.settings.dataFormat.major == GameVersion.MajorVersion.X2)
				? modelName : "objects\\" + modelName;
		}


		public IEnumerator GetEnumerator()
		{
			return m_loadedObjects.Values.GetEnumerator();
		}


		#region IDisposable Members
		/// <summary>
		/// Only values that implement IDisposable are disposed; null entries fail the is test and
		/// are skipped.
		/// </summary>
		public void Dispose()
		{
			foreach (object obj in m_loadedObjects.Values) {
				if (obj is IDisposable) {
					((IDisposable)obj).Dispose();
				}
			}
		}
		#endregion
	}


	class ModelRepository : RepositoryBase
	{
		public ModelRepository(Device device, IX3Editor editor)
			: base(editor)
		{
			m_device = device;
		}

		Model GetModel(int id)
		{
			// Ids become five-digit zero-padded paths, e.g. 12 gives v\00012.
			return GetModel(string.Format(@"v\{0:00000}", id));
		}

		public Model GetModel(string name)
		{
			Model model;
			// Lower-casing makes the lookup case-insensitive, so V\00012 and v\00012 share one
			// entry.
			string nameLowered = name.ToLower();
			if (m_loadedObjects.ContainsKey(nameLowered)) {
				model = (Model)m_loadedObjects[nameLowered];
			}
			else {
				model = LoadModel(name);
				// The result is stored even when null, so a name that failed to load is not
				// retried on later calls.
				m_loadedObjects.Add(nameLowered, model);
			}

			return model;
		}

		Model LoadModel(string name)
		{
			// A purely numeric name goes through GetModel(int), which caches the padded path too;
			// e.g. "12" loads v\00012, and afterwards both keys hold the same model.
			if (GALRALIX.Conversion.IsInteger(name)) {
				return GetModel(int.Parse(name));
			}
			name = MakePath(name);

			Model result = null;
			GALRALIX.X2Core.X2FD.File file = null;
			try {
				file = m_x3.fileSystem.OpenFile(name);
				if (file != null) {
					result = LoadModel(file);
				}
				else {
					Trace.AddError(
						"Error loading model '{0}': file doesn't exist.", name);
				}
			}
			catch (GALRALIX.X2Core.HFS.HfsFileNotFoundException) {
				Trace.AddError("Error loading model '{0}': file doesn't exist.", name);
			}
			catch (GALRALIX.X2Core.X2FD.Exception e) {
				Trace.AddError("Error opening file '{0}': {1}", name, e.Message);
			}
			catch(Graphics.BinaryLoader.ReadException e) {
				Trace.AddError("Error loading model '{0}': {1}", name, e.Message);
			}
			finally {
				// Closes the file on success and on every error, including the unsupported-format
				// exception from LoadModel(file), which is not caught here and reaches the caller.
				if (file != null) {
					file.Close();
				}
			}
			return result;
		}

		public Model LoadModel(GALRALIX.X2Core.X2FD.File file)
		{
			MimeType type = MimeTypeProbe.GetMimeType(file);
			Model result = null;

			if (type == MimeType.binaryModel)
			{
				result = ModelBinaryLoader.LoadModel(new Stream(file), m_device, file.fileName);
			}
			else
			{
				throw new System.ApplicationException(string.Format(
					"File {0}: model format {1} is not supported.", file.fileName, type));
			}

			// Init receives the device and file system once the model data has been read.
			result.Init(m_device, m_x3.fileSystem);
			return result;
		}
	}


	class SceneRepository : RepositoryBase
	{
		ModelRepository m_models;

		public SceneRepository(ModelRepository repository, IX3Editor editor)
			: base(editor)
		{
			m_models = repository;
		}


		Scene GetScene(int id)
		{
			return GetScene(string.Format(@"cut\{0:00000}", id));
		}

		public Scene Add(Scene s)
		{
			// Keyed by the scene object, so GetScene's name lookups never find it; the scene only
			// takes part in enumeration and disposal.
			m_loadedObjects.Add(s, s);
			return s;
		}


		public Scene GetScene(string name)
		{
			// Numeric names become cut\ paths, e.g. 7 gives cut\00007; unlike models, only the
			// padded key is cached.
			if (GALRALIX.Conversion.IsInteger(name)) {
				return GetScene(int.Parse(name));
			}


			Scene scene;
			string nameLowered = name.ToLower();
			if (m_loadedObjects.ContainsKey(nameLowered)) {
				scene = (Scene)m_loadedObjects[nameLowered];
			}
			else {
				scene = LoadScene(name);
				m_loadedObjects.Add(nameLowered, scene);
			}

			return scene;
		}

		Scene LoadScene(string name)
		{
			Scene result = null;
			name = MakePath(name);
			try {
				GALRALIX.X2Core.X2FD.File file = m_x3.fileSystem.OpenFile(name);
				if (file == null) {
					Trace.AddError("File {0} doesn't exist.", name);
					return null;
				}
				result = LoadScene(file);
				file.Close();
			}
			catch (Exception e) {
				Trace.AddError("Error loading scene '{0}': {1}", name, e.Message);
			}
			return result;
		}

		public Scene LoadScene(GALRALIX.X2Core.X2FD.File file)
		{
			Scene result = null;

			try {
				MimeType type = MimeTypeProbe.GetMimeType(file);

				if (type == MimeType.textSene) {
					// it is cut text file
					SceneTextLoader loader = new SceneTextLoader();
					result = loader.Load(file, file.fileName);
				}
				else if (type == MimeType.binaryScene) {
					SceneBinaryLoader loader = new SceneBinaryLoader(m_x3.fileSystem);
					result = loader.Load(new Stream(file), m_device);
					result.fileName = file.fileName;
				}
				else {
					throw new ApplicationException(
						"Unsupported scene file format: " + type.ToString());
				}
			}
			catch (Exception e) {
				// Any error here leaves result null, so the node pass below is skipped and null is
				// returned.
				Trace.AddError("Error loading scene '{0}': {1}", file.fileName, e.Message);
			}

			if (result != null) {
				foreach (Scene.Node node in result) {
					// Multipart nodes load another scene by resourceName through GetScene, so it
					// is cached and its own parts are resolved, and the nodes it enumerates become
					// this node's children.
					if (((uint)node.flags & (uint)NodeFlags.multipart) != 0) {
						Scene part = null;
						try {
							part = GetScene(node.resourceName);
						}
						catch (Exception e) {
							Trace.AddError(e);
						}
						if (part != null) {
							foreach (Scene.Node n in part) {
								node.children.Add(n);
							}
						}
					}
					else if (node is Scene.ModelNode) {
						Model model = null;
						try {
							model = m_models.GetModel(node.resourceName);
						}
						catch (Exception e) { Trace.AddError(e); }

						((Scene.ModelNode)node).model = model;
						if (model != null) {
							node.fileName = model.fileName;
						}
					}
				}
			}

			return result;
		}
	}

	struct Repository : IDisposable
	{
		public SceneRepository scenes;
		public ModelRepository models;

		public Repository(Device device, IX3Editor editor)
		{
			// Models are created first because the scene repository holds a reference to them for
			// resolving model nodes.
			models = new ModelRepository(device, editor);
			scenes = new SceneRepository(models, editor);
		}

		#region IDisposable Members

		public void Dispose()
		{
			scenes.Dispose();
			models.Dispose();
		}

		#endregion
	}
}
