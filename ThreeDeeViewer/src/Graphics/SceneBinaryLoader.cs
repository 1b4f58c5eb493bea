using System;
using System.IO;
using GALRALIX.X2Core.HFS;
using GALRALIX.X2Core.X2FD;
using SlimDX;
using SlimDX.Direct3D9;
using D3D=SlimDX.Direct3D9;
using Buffer=SlimDX.Direct3D9.Buffer;

namespace GALRALIX.X3E.ThreeDeeViewer.Graphics
{
	/// <summary>
	/// Loads a scene resource
	/// </summary>
	class SceneBinaryLoader: BinaryLoader
	{
		/// <summary>
		/// Construct a scene loader
		/// </summary>
		/// <param name="fs"></param>
		public SceneBinaryLoader (Hfs fs)
		{
			m_fs = fs;
		}

		/// <summary>
		/// Loads and returns a scene from a resource
		/// </summary>
		/// <param name="s"></param>
		/// <returns></returns>
		public Scene Load (BinaryLoader.Stream s, SlimDX.Direct3D9.Device dev)
		{
			// Fields are read strictly in file order: CUT header, optional INFO, version, node
			// count, nodes, CUT end tag. Reading one field too few or too many shifts every later
			// read.
			Scene scene = new Scene();

			// Verify its a "CUT " header
			BinaryLoader.CheckHeader(s, BinaryLoader.CUT_HEADER);

			// load info if we have any
			if(s.PeekInt() == BinaryLoader.INFO_HEADER) {
				scene.info = LoadStringSection(s, BinaryLoader.INFO_HEADER);
			}

			// Load the version
			scene.version = s.ReadInt();

			// Load the node count and loop
			int count = s.ReadInt();
			// A zero or negative count yields a scene with no nodes.
			for(int i = 0; i < count; ++i) {
				scene.Add(LoadNode(s, scene.version, dev));
			}

			// end the scene
			BinaryLoader.CheckHeader(s, BinaryLoader.EndTag(BinaryLoader.CUT_HEADER));
			return scene;
		}

		/// <summary>
		/// Grab the scene data from the stream, load the node and return it.
		/// </summary>
		/// <param name="s"></param>
		/// <returns></returns>
		private Scene.Node LoadNode (BinaryLoader.Stream s, int version, SlimDX.Direct3D9.Device dev)
		{
			// Verify its a path header
			BinaryLoader.CheckHeader(s, PATH_HEADER);

			// load the id, the object name and the cockpit index
			int id = s.ReadInt();
			string name;
			// Before version 6 the name is stored as an integer and kept as its decimal text, e.g.
			// 42 becomes "42"; from version 6 it is a string.
			if (version < 6)
				name=s.ReadInt().ToString();
			else
				name=s.ReadString();
			int cockpitIndex=s.ReadInt();
			// This value is not kept, but it must be consumed to stay aligned with the stream.
			s.ReadInt();

			// get the node flags
			Scene.ObjectFlags flags = (Scene.ObjectFlags)s.ReadInt();
			Scene.Node node;

			// load the scene node child type
			if ((flags & Scene.ObjectFlags.model) > 0) {
				node=new Scene.ModelNode();
			} else {
				node=new Scene.Node();
			}

			node.id = id;
			node.resourceName = name;
			node.cockpitIndex = cockpitIndex;
			node.flags = flags;

			// load the name if its there
			if(s.PeekInt() == NAME_HEADER) {
				node.name = BinaryLoader.LoadStringSection(s, NAME_HEADER);
			}

			// load the constants if we have any
			if(s.PeekInt() == CONSTANT_HEADER) {
				LoadConstants(s);
			}

			// load the model if there is one
			if(s.PeekInt() == BinaryLoader.BOB_HEADER) {
				((Scene.ModelNode)node).model = ModelBinaryLoader.LoadModel(s, dev, node.name);
			}

			// load the notes count
			int noteCount = s.ReadInt();
			if(noteCount > 0) {
				LoadNotes(s, noteCount);
			}

			// load the frame count, and loop loading the frames.
			int frameCount = s.ReadInt();
			if(frameCount > 0) {
				LoadFrames(s, node, frameCount);
			}

			// end the path
			BinaryLoader.CheckHeader(s, BinaryLoader.EndTag(PATH_HEADER));

			return node;
		}

		/// <summary>
		/// Load constants
		/// </summary>
		/// <param name="s"></param>
		private void LoadConstants (BinaryLoader.Stream s)
		{
			// The block tag is taken from the stream itself, so this check only consumes it; the
			// end tag is derived from the same value.
			int cons = s.PeekInt();
			BinaryLoader.CheckHeader(s, cons);

			// read count of constants
			int count = s.ReadInt();

			// read and skip the constants
			for(int i = 0; i < count; ++i) {
				// Each constant is an int followed by a float; both are discarded.
				s.ReadInt();
				s.ReadFloat();
			}

			// make sure we've got the right end tag then return to caller
			BinaryLoader.CheckHeader(s, BinaryLoader.EndTag(cons));
		}

		/// <summary>
		/// Load notes
		/// </summary>
		/// <param name="s"></param>
		private void LoadNotes (BinaryLoader.Stream s, int count)
		{
			int notes = s.PeekInt();
			BinaryLoader.CheckHeader(s, notes);

			// read the notes, not sure what these are for, don't load them, just read
			for(int i = 0; i < count; ++i) {
				// Each note is an int followed by a string; both are discarded.
				int unk = s.ReadInt();
				string name = s.ReadString();
			}

			// make sure we've got the right end tag then return to caller
			BinaryLoader.CheckHeader(s, BinaryLoader.EndTag(notes));
		}

		/// <summary>
		/// Load statistics (STAT) tag and the frames contained within. 
		/// Note: We modify the node being passed in adding frames to it from the 
		/// stream. 
		/// </summary>
		/// <param name="s"></param>
		/// <param name="node"></param>
		/// <param name="count"></param>
		private void LoadFrames (BinaryLoader.Stream s, Scene.Node node, int count)
		{
			BinaryLoader.CheckHeader(s, STAT_HEADER);

			// read the frames, we are stream length dependant here
			for(int i = 0; i < count; ++i) {
				// Frames are appended in file order, so the first frame in the file becomes
				// frames[0], the one Node.Update applies.
				node.frames.Add(LoadFrame(s));
			}

			// make sure we've got the right end tag then return to caller
			BinaryLoader.CheckHeader(s, BinaryLoader.EndTag(STAT_HEADER));
		}

		/// <summary>
		/// Load a frame of data.
		/// </summary>
		/// <param name="s"></param>
		/// <returns></returns>
		private Scene.Frame LoadFrame (BinaryLoader.Stream s)
		{
			Scene.Frame frame = new Scene.Frame();

			// Get the flags
			Scene.FrameFlags flags = (Scene.FrameFlags)s.ReadInt();
            
			// make sure this is a frame we know about
			if((flags & ~FRAME_FLAG_MASK) > 0) {
				throw new BinaryLoader.ReadException(s, "Unsupported frame flags encountered - don't know how to load.");
			}

			// load position if we need to load position
			if((flags & Scene.FrameFlags.samePosition) == 0) {
				// read position
				frame.position = LoadVector3(s);

				// read TCB position info
				if((flags & Scene.FrameFlags.tcbPositionInfo) > 0) {
					LoadTcbInfo(s);
				}
			}

			// handle rotation if have any
			if((flags & Scene.FrameFlags.sameRotation) == 0 && (flags & Scene.FrameFlags.rotation) > 0) {
				// rotation is w,x,y,z
				frame.rotation = LoadRotation(s);

				// read TCB rotation info
				if((flags & Scene.FrameFlags.tcbRotationInfo) > 0) {
					LoadTcbInfo(s);
				}
			}
			
			// handle targets
			if((flags & Scene.FrameFlags.targetPosition) > 0) {
				// Target data is read only to keep the stream aligned. The roll float depends on
				// sameRotation, not on sameTarget.
				if((flags & Scene.FrameFlags.sameTarget) == 0) {
					// load target position
					LoadVector3(s);
				}

				if((flags & Scene.FrameFlags.sameRotation) == 0) {
					// target roll
					s.ReadFloat();
				}

				if((flags & Scene.FrameFlags.tcbTargetPosition) > 0) {
					// read TCB rotation info
					LoadTcbInfo(s);
				}
			}

			// field of view
			if((flags & Scene.FrameFlags.sameFov) == 0 && ((flags & Scene.FrameFlags.fov) > 0)) {
				s.ReadFloat();
			}

			//lights:  color
			if((flags & Scene.FrameFlags.sameColor) == 0 && ((flags & Scene.FrameFlags.color) > 0)) {
                
				LoadColor(s);
			}


			// get the duration, and the index, done!
			frame.duration = s.ReadInt();
			frame.index    = s.ReadInt();

			return frame;
		}

		/// <summary>
		/// Read TCB info from the stream
		/// </summary>
		/// <param name="s"></param>
		private void LoadTcbInfo (BinaryLoader.Stream s)
		{
			// Five floats are consumed in this order and discarded.
			float tension = s.ReadFloat();
			float cont = s.ReadFloat();
			float bias = s.ReadFloat();
			float easeTo = s.ReadFloat();
			float easeFrom = s.ReadFloat();
		}

		/// <summary>
		/// Load a 3 vector
		/// </summary>
		/// <param name="s"></param>
		/// <returns></returns>
		private Vector3 LoadVector3 (BinaryLoader.Stream s)
		{
			// Coordinates are stored as integers and widened to float, e.g. 1500 becomes 1500.0f.
			return new Vector3((float)s.ReadInt(), (float)s.ReadInt(), (float)s.ReadInt());
		}

		/// <summary>
		/// Read a quaternion (xyzw)
		/// </summary>
		/// <param name="s"></param>
		/// <returns></returns>
		private Quaternion LoadRotation (BinaryLoader.Stream s)
		{
			// Read order is angle, then x, y, z. The angle is a fraction of a full turn, e.g. 0.25
			// * 2π ≈ 1.5708 rad, a quarter turn.
			float angle = s.ReadFloat();
			float x = s.ReadFloat();
			float y = s.ReadFloat();
			float z = s.ReadFloat();

			Vector3 axis = new Vector3(x, y, z);

			// multiply by PI * 2 because these are rotations occuring over the
			// period of one complete rotation (2 PI).  Normally, we would multiply
			// by PI / 180.0f to convert to radians.
			return Quaternion.RotationAxis(axis, (float)(angle * PI2));
		}

		/// <summary>
		/// Called only to consume the three floats; the caller discards the result.
		/// </summary>
		private Color3 LoadColor (BinaryLoader.Stream s)
		{
			float r=s.ReadFloat();
			float g=s.ReadFloat();
			float b=s.ReadFloat();
			return new Color3(r,g,b);
		}

		private static readonly int PATH_HEADER = GALRALIX.Data.FourCC.Create("PATH");
		private static readonly int NAME_HEADER = GALRALIX.Data.FourCC.Create("NAME");
		private static readonly int CONSTANT_HEADER = GALRALIX.Data.FourCC.Create("CONS");
		private static readonly int NOTE_HEADER = GALRALIX.Data.FourCC.Create("NOTE");
		private static readonly int STAT_HEADER = GALRALIX.Data.FourCC.Create("STAT");
		private static Scene.FrameFlags FRAME_FLAG_MASK = 
			Scene.FrameFlags.linear 
			| Scene.FrameFlags.rotation 
			| Scene.FrameFlags.targetPosition 
			| Scene.FrameFlags.samePosition 
			| Scene.FrameFlags.sameRotation 
			| Scene.FrameFlags.sameTarget 
			| Scene.FrameFlags.bezier 
			| Scene.FrameFlags.sameScale 
			| Scene.FrameFlags.color
			| Scene.FrameFlags.sameColor 
			| Scene.FrameFlags.fov 
			| Scene.FrameFlags.sameFov
			| Scene.FrameFlags.rotationAbsolute 
			| Scene.FrameFlags.tcbPositionInfo 
			| Scene.FrameFlags.tcbRotationInfo 
			| Scene.FrameFlags.tcbTargetPosition 
			| Scene.FrameFlags.tcbFakeRotation;
		private const double PI2 = Math.PI * 2.0;
		private Hfs m_fs;
    
	}
}
