/*
 * Holds one value of type T for the generic containers and supplies the text, comparison, equality
 * and cloning logic shared by the typed values. Each concrete subclass adds only construction
 * through Create and a fixed binary layout for its type. Text conversion uses the invariant
 * culture both ways, so a value written by ToString reads back through FromString under any
 * culture. aaFontType differs because its value is a disposable object: it clones fonts on the way
 * in and out, and it disposes the font it holds.
 */
namespace ElleLix.Visualization.GraphicLibrary
{
    using System;
    using System.Globalization;
    using System.IO;

    /// <summary>
    /// A single typed value of the generic localisation containers (keys and leaf values). It
    /// converts to and from text with the invariant culture and saves itself in binary.
    /// </summary>
    public abstract class aaGenericType<T> : aaGenericBase
    {
        protected T m_value;

        protected aaGenericType()
        {
        }

        protected aaGenericType(T value)
        {
            m_value = value;
        }

        public T Value
        {
            get { return m_value; }
            set { m_value = value; }
        }

        /// <summary>The CLR type of the value, used to convert keys with Convert.ChangeType.</summary>
        public Type Type
        {
            get { return typeof(T); }
        }

        public override bool IsEmpty()
        {
            // Only a null value is empty. The numeric types are therefore never empty, and
            // aaStringType starts as an empty string, which does not count as empty by this test.
            return m_value == null;
        }

        /// <summary>Compares with another typed value of this type or with a T (what the locale setters hand in).</summary>
        public override int CompareTo(object obj)
        {
            aaGenericType<T> typed = obj as aaGenericType<T>;
            // Against anything that is neither a typed value of this T nor a T, this value counts
            // as greater (the result is 1).
            if (typed == null && !(obj is T))
                return 1;
            object other = typed != null ? typed.m_value : obj;
            // A null value equals another null and is less than anything else.
            if (m_value == null)
                return other == null ? 0 : -1;
            IComparable comparable = m_value as IComparable;
            // Values that implement IComparable compare directly; for example, aaIntType(5)
            // against 7 gives a negative result. Otherwise the invariant text forms are compared
            // ordinally.
            return comparable != null ? comparable.CompareTo(other) : string.CompareOrdinal(ToString(), Convert.ToString(other, CultureInfo.InvariantCulture));
        }

        public override string ToString()
        {
            return m_value == null ? string.Empty : Convert.ToString(m_value, CultureInfo.InvariantCulture);
        }

        public override void FromString(string value)
        {
            // Throws when the text does not convert, such as "abc" into aaIntType. "12.5" into
            // aaFloatType gives 12.5 under any culture.
            m_value = (T)Convert.ChangeType(value, typeof(T), CultureInfo.InvariantCulture);
        }

        /// <summary>Takes the value of another typed value of this type, a T, or anything convertible to T.</summary>
        public override void FromObject(object value)
        {
            aaGenericType<T> other = value as aaGenericType<T>;
            if (other != null)
                m_value = other.m_value;
            else if (value is T || value == null)
                m_value = (T)value;
            else
                m_value = (T)Convert.ChangeType(value, typeof(T), CultureInfo.InvariantCulture);
        }

        public override object Clone()
        {
            aaGenericType<T> clone = (aaGenericType<T>)base.Clone();
            // Only the value is copied onto the base clone. For a reference type T both copies
            // then share one object, which is why aaFontType clones its font itself.
            clone.m_value = m_value;
            return clone;
        }

        public override bool Equals(object obj)
        {
            aaGenericType<T> other = obj as aaGenericType<T>;
            // Equal when the other has the same value type and the values are equal by
            // object.Equals. GetHashCode uses the same value, so equal instances hash alike.
            return other != null && Equals(m_value, other.m_value);
        }

        public override int GetHashCode()
        {
            return m_value == null ? 0 : m_value.GetHashCode();
        }
    }

    public class aaByteType : aaGenericType<byte>
    {
        public aaByteType() { }
        public aaByteType(byte value) : base(value) { }
        internal override aaGenericBase Create() { return new aaByteType(); }
        /// <summary>
        /// The binary layout is fixed per type: one byte here, four bytes for int, uint and float,
        /// and a length-prefixed string for text. None of these reads graphicVersion.
        /// </summary>
        public override void Save(BinaryWriter w) { w.Write(m_value); }
        public override void Load(BinaryReader r, uint graphicVersion) { m_value = r.ReadByte(); }
    }

    public class aaIntType : aaGenericType<int>
    {
        public aaIntType() { }
        public aaIntType(int value) : base(value) { }
        internal override aaGenericBase Create() { return new aaIntType(); }
        public override void Save(BinaryWriter w) { w.Write(m_value); }
        public override void Load(BinaryReader r, uint graphicVersion) { m_value = r.ReadInt32(); }
    }

    public class aaUIntType : aaGenericType<uint>
    {
        public aaUIntType() { }
        public aaUIntType(uint value) : base(value) { }
        internal override aaGenericBase Create() { return new aaUIntType(); }
        public override void Save(BinaryWriter w) { w.Write(m_value); }
        public override void Load(BinaryReader r, uint graphicVersion) { m_value = r.ReadUInt32(); }
    }

    public class aaFloatType : aaGenericType<float>
    {
        public aaFloatType() { }
        public aaFloatType(float value) : base(value) { }
        internal override aaGenericBase Create() { return new aaFloatType(); }
        public override void Save(BinaryWriter w) { w.Write(m_value); }
        public override void Load(BinaryReader r, uint graphicVersion) { m_value = r.ReadSingle(); }
    }

    public class aaStringType : aaGenericType<string>
    {
        public aaStringType() : base(string.Empty) { }
        public aaStringType(string value) : base(value) { }
        internal override aaGenericBase Create() { return new aaStringType(); }
        /// <summary>
        /// Text is taken as it is, without conversion.
        /// </summary>
        public override void FromString(string value) { m_value = value; }
        /// <summary>
        /// A null value is written as empty, so it loads back as an empty string, not null.
        /// </summary>
        public override void Save(BinaryWriter w) { w.Write(m_value ?? string.Empty); }
        public override void Load(BinaryReader r, uint graphicVersion) { m_value = r.ReadString(); }
    }

    /// <summary>A font value; it owns the aaFont it holds.</summary>
    public class aaFontType : aaGenericType<aaFont>
    {
        public aaFontType() { }
        public aaFontType(aaFont value) : base(value) { }
        internal override aaGenericBase Create() { return new aaFontType(); }

        public override string ToString()
        {
            return m_value == null ? string.Empty : m_value.ToString();
        }

        public override void FromObject(object value)
        {
            aaFontType other = value as aaFontType;
            aaFont font = other != null ? other.m_value : value as aaFont;
            // The old font is disposed before a copy of the new one is stored, unless both are the
            // same object. The stored font is always a clone, never the caller's.
            if (m_value != null && !ReferenceEquals(m_value, font))
                m_value.Dispose();
            m_value = font == null ? null : font.Clone();
        }

        public override object Clone()
        {
            // Builds a new instance instead of going through the base Clone, so the font is
            // deep-copied; the two name fields are then copied by hand.
            aaFontType clone = new aaFontType(m_value == null ? null : m_value.Clone());
            clone.m_name = m_name;
            clone.m_friendlyName = m_friendlyName;
            return clone;
        }

        public override void Save(BinaryWriter w)
        {
            // A presence flag comes first, so a null font saves as a single false, and Load sets
            // the value back to null.
            w.Write(m_value != null);
            if (m_value != null)
                m_value.Save(w);
        }

        public override void Load(BinaryReader r, uint graphicVersion)
        {
            if (r.ReadBoolean())
            {
                // An existing font is reused; its Load swaps in the new GDI+ font and disposes the
                // old one.
                if (m_value == null)
                    m_value = new aaFont();
                m_value.Load(r, graphicVersion);
            }
            else
                m_value = null;
        }

        public override void Dispose()
        {
            if (m_value != null)
            {
                // The owned font is released before the base class disposes.
                m_value.Dispose();
                m_value = null;
            }
            base.Dispose();
        }
    }
}
