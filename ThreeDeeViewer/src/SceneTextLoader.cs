using System;
using System.IO;
using System.Drawing;
using System.Text;
using Microsoft.Win32;
using GALRALIX.X2Core.HFS;
using GALRALIX.X2Core.X2FD;
using GALRALIX.X2Core.Text;
using DTL = GALRALIX.X2Core.Text.TextLoader;
using TT = GALRALIX.X2Core.Text.BodTokenType;
using SlimDX;
using X3DGraphics = GALRALIX.X3E.ThreeDeeViewer.Graphics;
using Exception = System.Exception;

namespace GALRALIX.X3E.ThreeDeeViewer
{
	/// <summary>
	/// Summary description for TextSceneLoader.
	/// </summary>
	class SceneTextLoader : TextLoader
	{
    private const double PI2 = Math.PI*2.0;
    /// <summary>
    /// The tokenizer stream is closed whether or not parsing succeeds; parse errors reach the
    /// caller.
    /// </summary>
    public X3DGraphics.Scene Load(Stream stream, string sceneFileName)
    {
      this.stream = new Tokenizer(Tokenizer.ParseFlags.useReservedTokens
                                | Tokenizer.ParseFlags.operators
                                | Tokenizer.ParseFlags.ignoreNewLine);
      this.stream.Open(stream);

      X3DGraphics.Scene scene = new X3DGraphics.Scene();
      scene.fileName = sceneFileName;

      try
      {
        Load(scene);
      }
      catch (Exception)
      {
        throw;
      }
      finally
      {
        stream.Close();
      }

      return scene;
    }

    /// <summary>
    /// Joins tokens with single spaces up to the end-of-entry token and consumes that token, so
    /// tokens "a" and "b" give "a b".
    /// </summary>
    private string LoadString(string fieldName)
    {
      StringBuilder sb = new StringBuilder(200);
      while (NotEof(fieldName) && stream.tok.type != TT.eoe)
      {
        if (sb.Length > 0) sb.Append(' ');
        sb.Append(stream.tok.text);
        stream.Advance();
      }
      // Skips the terminator so the next read starts after it.
      stream.Advance();

      return sb.ToString();
    }

    private void Load(X3DGraphics.Scene scene)
    {
      X3DGraphics.Scene.Node node = null;
      // The file must open with the VER header that MimeTypeProbe looks for.
      CheckIdent("version", "VER");
      CheckTokenType("version", TT.value);
      stream.Advance();
      scene.version = LoadIntVal("version");

      while (!stream.eof)
      {
        // we don't know what type of object we are loading for sure
        // until the end of the loop: so we load the info while we
        // can, then make the type while we know.
        if (node == null)
          node = LoadObjectInstance();
        else
        { // otherwise we're done with the frame
          // after we load the frame we can verify the objtype, create the node
          // type to be returned add the object info to it and add it to the
          // array of nodes in the scene.
          X3DGraphics.Scene.Frame frame = LoadFrame();
          node.frames.Add(frame);

          // A node ends at a frame with index -1, or when no end-of-line follows; LoadFrame needs
          // that end-of-line to start the next frame.
          if (frame.index == -1 || tok.type != TT.eol) // done!
          {
            scene.Add(node);
            node = null;
          }
        }
      }

      // if we still have a node, add it to the scene, its the last node.
      if (node != null) scene.Add(node);
    }

    // reads the flags for an object instance and constructs the node
    // for the instance w/the info gathered in the load.
    private X3DGraphics.Scene.Node LoadObjectInstance()
    {
      // Missing fields keep these defaults: parent 0, cockpit 0, no flags. A node with no flags
      // becomes a ModelNode.
      int path = 0; 
      int id = 0; 
      int cockpitIndex = 0;
      X3DGraphics.Scene.ObjectFlags flags = (X3DGraphics.Scene.ObjectFlags)0;
      string objIds = null;
      string name = null;

      // object instance header path <num>
      string info = "ObjectInstace (path)";
      // The number after P becomes the node id, and the text after B becomes the resource name.
      CheckIdent(info, "P");
      path = LoadIntVal(info);

      // path <num> id <object name>
      CheckIdent(info, "B");
      objIds = LoadString(info);

      string x;
      // Optional fields follow up to the end of the line.
      while (!eof && tok.type != TT.eol)
      {
        // get the flag, act accordingly
        x = PeekIdent(info);
        switch (x)
        {
          case "C":
            stream.Advance();
            cockpitIndex = LoadIntVal("cockpit index");
            break;
          case "F": 
            stream.Advance();
            id = LoadIntVal("parent");
            break;
          case "N":
            stream.Advance();
            name = LoadString("name");
            break;
          case "L": // Scenes can have embedded BOBs
            // L, T and K throw, so a scene that uses any of them fails as a whole.
            throw new NotImplementedException(TextLoaderException.Make(stream.tok, "Embeded BOBs not implemented").Message);
          case "T":
            throw new NotImplementedException(TextLoaderException.Make(stream.tok, "NoteTrack not implemented").Message);
          case "K": 
            throw new NotImplementedException(TextLoaderException.Make(stream.tok, "Constants not implemented").Message);
      
          // if the ident is not C, F, N, L, T or K
          // we assume we've got the object type flag.
          default:
            // If x is not a single character, char.Parse throws, c stays char.MinValue, and the
            // switch below adds no flag.
            char c = char.MinValue;
            try
            {
              c = char.Parse(x);
            }
            catch (Exception e)
            { 
              TextLoaderException.Make(stream.tok, "Error loading presumed flags: {0}", e.Message);
            }

            // advance off the flag
            stream.Advance(); 
            // A flag is applied only when another token follows it.
            if (!tok.isEmpty)
            {
              // check to see if next is ';'
              if (tok.type == TT.eoe)
                throw TextLoaderException.Make(stream.tok, "Flag must not be followed by ';'.");
            
              X3DGraphics.Scene.ObjectFlags add_flags = 0;
              switch (c)
              {
                case 'c':
                case 'd':
                case 'l':
                  // Flag value is the letter's distance from 'b': 'c' gives 1, 'd' gives 2, 'l'
                  // gives 10.
                  add_flags = (X3DGraphics.Scene.ObjectFlags)(c - 'b');
                  break;
                case 'b':
                  add_flags = X3DGraphics.Scene.ObjectFlags.body;
                  break;
                case 'j':
                case 'u':
                  // Both 'j' and 'u' mark a scene.
                  add_flags = X3DGraphics.Scene.ObjectFlags.scene;
                  break;
              }

              flags |= add_flags;
            }
          break;
        }
      }

      // create a node
      X3DGraphics.Scene.Node node =  (flags & X3DGraphics.Scene.ObjectFlags.model) > 0
        || flags == 0
        ? new X3DGraphics.Scene.ModelNode() 
        : new X3DGraphics.Scene.Node();
      node.cockpitIndex = cockpitIndex;
      node.flags = flags;
      // The path number is the node id. The F value is the parent id, or 0 when F is absent.
      node.id = path;
      node.resourceName = objIds;
      node.name = name;
      node.parentID = id;
      
      return node;
    }

    // loads a simple frame, more complex frames will need overloads
    private X3DGraphics.Scene.Frame LoadFrame()
    {
      string info = "Frame";
      // Every frame starts on a new line.
      CheckTokenType(info, TT.eol);
      stream.Advance();

      X3DGraphics.Scene.Frame frame = new X3DGraphics.Scene.Frame();

      // The flags decide which fields follow. The fields must be read in this fixed order or every
      // later value shifts.
      X3DGraphics.Scene.FrameFlags flags = (X3DGraphics.Scene.FrameFlags)LoadIntVal("Frame flags");
      frame.flags = flags; // do not ignore the flags!

      // load position if we need to load position
      if ((flags & X3DGraphics.Scene.FrameFlags.samePosition) == 0)
      {
        // Positions are read as integers.
        frame.position.X = LoadIntVal("Frame position");
        frame.position.Y = LoadIntVal("Frame position");
        frame.position.Z = LoadIntVal("Frame position");
        
        if ((flags & X3DGraphics.Scene.FrameFlags.tcbPositionInfo) != 0)
        {
          // The five TCB values are read and dropped only to keep the reader in step.
          for(int i=0; i<5; i++)
            LoadFloatVal("Frame tcb position info");
        }
      }

      // handle rotation if have any
      if ((flags & X3DGraphics.Scene.FrameFlags.rotation) != 0 
        && (flags & X3DGraphics.Scene.FrameFlags.sameRotation) == 0)
      {
        // rotation is w,x,y,z
        float a = LoadFloatVal("Fotation angle");
        float x = LoadFloatVal("Frame rotation vector");
        float y = LoadFloatVal("Frame rotation vector");
        float z = LoadFloatVal("Frame rotation vector");
        // The angle is a fraction of a full turn: 0.25 gives PI/2 radians.
        Vector3 axis = new Vector3(x, y, z);

        // multiply by PI * 2 because these are rotations occuring over the
        // period of one complete rotation (2 PI).  Normally, we would multiply
        // by PI / 180.0f to convert to radians.
        frame.rotation = Quaternion.RotationAxis(axis, (float)(a * PI2));        

        // handle TCB info
        if ((flags & X3DGraphics.Scene.FrameFlags.tcbRotationInfo) != 0)
        {
          // read TCB rotation info
          for(int i=0; i<5; i++)
            LoadFloatVal("Frame tcb rotation info");
        }
      }
      
      // handle targets
      if ((flags & X3DGraphics.Scene.FrameFlags.targetPosition) != 0)
      {
        // Target position is skipped when the sameTarget flag is set.
        if ((flags & X3DGraphics.Scene.FrameFlags.sameTarget) == 0)
        {
          // target position
          LoadIntVal("Target position");
          LoadIntVal("Target position");
          LoadIntVal("Target position");
        }

        // The roll is controlled by sameRotation, not by a target flag.
        if ((flags & X3DGraphics.Scene.FrameFlags.sameRotation) == 0)
        {
          // target roll
          LoadFloatVal("Roll angle");
        }

        if ((flags & X3DGraphics.Scene.FrameFlags.tcbTargetPosition) != 0)
        {
          // read TCB rotation info
          for(int i=0; i<5; i++)
            LoadFloatVal("Target tcb position info");
        }
      }

      // field of view info
      if ((flags & X3DGraphics.Scene.FrameFlags.sameFov) == 0 && ((flags & X3DGraphics.Scene.FrameFlags.fov) != 0))
      {
        LoadFloatVal("FOV info");
      }

      //lights:  color
      if ((flags & X3DGraphics.Scene.FrameFlags.sameColor) == 0 && ((flags & X3DGraphics.Scene.FrameFlags.color) != 0))
      {
        LoadFloatVal("color");
        LoadFloatVal("color");
        LoadFloatVal("color");
      }

      // Duration and index always close a frame, followed by the end-of-block token.
      frame.duration = LoadIntVal("Frame duration");
      frame.index = LoadIntVal("Frame index");
      CheckTokenType(info, TT.eob);
      stream.Advance();

      return frame;
    }
	}
}
