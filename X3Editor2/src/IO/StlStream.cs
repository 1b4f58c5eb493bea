/*
 * Keeps a combinable set of stream status flags; setState ORs new flags into the current set and
 * returns the earlier one, and the properties test the result.
 */
using System;

namespace GALRALIX.IO {

  public class StlStream {
    [Flags]
    public enum State {
      goodBit = 0,
      badBit = 1,
      failBit = 2,
      eofBit = 4
    }

    protected State m_state;

    public State setState(State state) {
      State s = m_state;
      m_state |= state;
      return s;
    }

    public State state {get {return m_state;}}

    public bool good {get{return m_state == State.goodBit;}}
    public bool bad {get{return (m_state & State.badBit) > 0;}}
    /// <summary>
    /// eofBit alone does not make fail true; only badBit or failBit does.
    /// </summary>
    public bool fail {get{return (m_state & (State.badBit | State.failBit)) > 0;}}
    public bool eof {get{return (m_state & State.eofBit) > 0;}}
  }
}
