/*
 * Forwards close, position, seek and flush calls to a wrapped System.IO.Stream, mapping the custom
 * seek_type values onto SeekOrigin.
 */
using System;
using System.IO;

internal class StreamWrapper
{
    public System.IO.Stream s;

    public StreamWrapper(Stream stream)
    {
        s = stream;
    }

    public void Close()
    {
        s.Close();
    }

    public int GetPosition()
    {
        return (int)s.Position;
    }
    
    public UInt32 Seek(int offset, mystream.stream_base.seek_type origin)
    {
        // Begin stays the origin if origin matches none of the three cases below.
        SeekOrigin stream_origin = SeekOrigin.Begin;

        switch (origin)
        {
            case mystream.stream_base.seek_type.begin: stream_origin = SeekOrigin.Begin; break;
            case mystream.stream_base.seek_type.current: stream_origin = SeekOrigin.Current; break;
            case mystream.stream_base.seek_type.end: stream_origin = SeekOrigin.End; break;
        }
        
        // Returns the new absolute position that Stream.Seek reports, cast to UInt32.
        return (UInt32)s.Seek(offset, stream_origin);
    }
    
    public void Flush()
    {
        s.Flush();
    }
}
