/*
 * Reads text line by line and lets a subclass turn each character into tokens of type T, kept in a
 * buffer that tok and previous read through a cursor. Open wraps a file or stream, resets the
 * cursor and line count, calls OnOpen, then runs Advance(0) to load the first batch. Advance moves
 * the cursor, reads more lines through FillBuffer when the cursor passes the buffer's end, and
 * drops the oldest tokens once it passes tokenTreshold. ParseLine calls OnLine, then OnCharacter
 * for each character and once more with '\0' at column equal to the line length, so a subclass can
 * flush a pending token at line end.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.IO;

using GALRALIX.IO;

namespace GALRALIX.Text {

  public abstract class TextTokenizerBase<T> : StlStream, IDisposable {
    protected int m_tokenPos;
    TextReader m_reader;
    int        m_lineIndex;
    bool       m_closeReader;
    protected string currentLine;
    public string fileName;

    protected int tokenTreshold = 200;
    protected int tokenUnloadCount = 100;
    protected List<T> m_tokens = new List<T>();

    protected abstract void OnCharacter(char ch, Point pos);

    public T tok {get {
      if (!good) {
        return default(T);
      }
      return m_tokens[m_tokenPos];
    }}

    public T previous {get {
      if (!good || m_tokenPos <= 0) {
        return default(T);
      }
      return m_tokens[m_tokenPos - 1];
    }}

    public TextTokenizerBase() {
      Clear();
    }

    void Clear() {
      Clear(State.goodBit);
    }

    void Clear(State newstate) {
      // The state is rebuilt from scratch: badBit when no reader is open, otherwise goodBit, plus
      // eofBit while the buffer holds no tokens.
      m_state = m_reader != null ? State.goodBit : State.badBit;
      if (m_tokens.Count == 0) {
        m_state |= State.eofBit;
      }
    }

    public void Advance() {
      Advance(1);
    }

    public void Advance(int offset) {
      if (bad) {
        return;
      }
      m_tokenPos += offset;
      // Example: with 200 tokens buffered and the cursor at 199, Advance(1) makes it 200, so
      // FillBuffer reads lines until at least 200 more tokens arrive or input ends; if none
      // arrive, the cursor stays past the end and eofBit is set.
      if (m_tokenPos >= m_tokens.Count) {
        FillBuffer(m_tokenPos - m_tokens.Count);
      }
      if (m_tokenPos >= m_tokens.Count) {
        setState(State.eofBit);
      }
      else {
        Clear(state & ~State.eofBit);
      }
      if (m_tokenPos < 0 || m_tokenPos > m_tokens.Count) {
        setState(State.failBit);
      }
      // With the defaults, a cursor past 200 drops the oldest 100 tokens and moves back by the
      // same amount, so 201 becomes 101 and still points at the same token.
      if (!fail && m_tokenPos > tokenTreshold) {
        UnloadBuffer();
      }
    }

    public void Open(string fileName) {
      Open(fileName, System.Text.Encoding.UTF8);
    }

    public void Open(string fileName, System.Text.Encoding encoding) {
      this.fileName = fileName;
      Open(new StreamReader(fileName, encoding), true);
    }

    public void Open(Stream s) {
      Open(s, System.Text.Encoding.UTF8);
    }

    public void Open(Stream s, System.Text.Encoding encoding) {
      fileName = "";
      Open(new StreamReader(s, encoding), false);
    }

    void Open(TextReader rdr, bool closeReader) {
      m_reader = rdr;
      m_closeReader = closeReader;
      // Capacity covers the threshold plus one unload batch, the most the buffer usually holds
      // before trimming.
      m_tokens = new List<T>(tokenTreshold + tokenUnloadCount);
      m_tokenPos = 0;
      m_lineIndex = 1;
      Clear();
      OnOpen();
      Advance(0);
    }

    public void Close() {
      if (m_closeReader && m_reader != null) {
        m_reader.Close();
      }
      m_reader = null;
      Clear();
      m_tokens.Clear();
      OnClose();
    }

    void IDisposable.Dispose() {
      Close();
    }

    void FillBuffer() {
      FillBuffer(0);
    }

    void FillBuffer(int count) {
      if (bad) {
        return;
      }
      if (count < tokenTreshold) {
        count = tokenTreshold;
      }
      string line;
      int added = 0;
      // Lines that yield no tokens keep the loop reading; the count is checked only after a whole
      // line, so one batch can add more than requested.
      while ((line = m_reader.ReadLine()) != null) {
        added += ParseLine(line, m_lineIndex++);
        if (added >= count) {
          return;
        }
      }
    }

    void UnloadBuffer() {
      int count = Math.Min(m_tokens.Count, tokenUnloadCount);
      m_tokens.RemoveRange(0, count);
      m_tokenPos -= count;
    }

    int ParseLine(string text, int lineIndex) {
      currentLine = text;
      int length = text.Length;
      int before = m_tokens.Count;
      Point pos = new Point(0, lineIndex);
      OnLine(lineIndex);
      for (int i = 0; i < length; i++) {
        pos.X = i;
        OnCharacter(text[i], pos);
      }
      pos.X = length;
      OnCharacter('\0', pos);
      return m_tokens.Count - before;
    }

    protected virtual void OnOpen() {}

    protected virtual void OnLine(int lineIdx) {}

    protected virtual void OnClose() {}
  }
}
