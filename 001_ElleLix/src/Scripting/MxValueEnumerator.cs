/*
 * Walks the elements of a native value, wrapped from a raw pointer, reading each by index.
 */
namespace ElleLix.Scripting {
  using System;
  using System.Collections;

  internal class MxValueEnumerator : IEnumerator, IDisposable {
    int Index;
    readonly int Count;
    readonly MxValue Array;

    public MxValueEnumerator(IntPtr rawMxValue) {
      Array = new MxValue(rawMxValue);
      Count = Array.Count;
    }

    ~MxValueEnumerator() { this.Dispose(); }

    public void Dispose() {
      Array.Dispose();
      GC.SuppressFinalize(this);
    }

    public object Current {
      get {
        return Array.GetElementValue(Index);
      }
    }

    public void Reset() { Index = 0; }

    /// <summary>
    /// Index runs one-based: with Count 3, calls yield 1, 2, 3, then 4 returns false.
    /// </summary>
    public bool MoveNext() { return ++Index <= Count; }
  }
}
