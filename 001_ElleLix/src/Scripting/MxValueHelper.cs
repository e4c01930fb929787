/*
 * Collects external references keyed by their string, where Add reuses an existing entry whose
 * string matches ignoring case, and each entry packs its options into a flag value.
 */
namespace ElleLix.Scripting {
  using System;
  using System.Collections;

  [Serializable]
  public class ExternalReference {
    public readonly string ReferenceString;
    public bool Subscribe;
    public bool NeedWriteStatus;
    public bool IsAlias;

    public ExternalReference(string referenceString) {
      ReferenceString = referenceString;
    }

    /// <summary>
    /// Subscribe sets bit 1 and NeedWriteStatus bit 2, so both set give 3; IsAlias does not
    /// contribute.
    /// </summary>
    public int Flags { get { return (Subscribe ? 1 : 0) |
      (NeedWriteStatus ? 2 : 0); } }
  }

  [Serializable]
  public class ExternalReferenceCollection : CollectionBase {
    public int Add(string referenceString) {
      int index = GetIndex(referenceString);
      if (index < 0) {
        List.Add(new ExternalReference(referenceString));
        return List.Count - 1;
      } else return index;
    }

    public int GetIndex(string referenceString) {
      int index = 0;
      foreach (ExternalReference er in List) {
        // The true argument makes the comparison case-insensitive, so "A.B" matches "a.b".
        if (0 == String.Compare(er.ReferenceString, referenceString, true))
          return index;
        ++index;
      }
      return -1;
    }

    public ExternalReference Get(string referenceString) {
      return Get(GetIndex(referenceString));
    }

    public ExternalReference Get(int index) {
      return index < 0 ? null : (ExternalReference)List[index];
    }
  }
}
