/*
 * Drives MxClient through the ScriptRuntime it writes to and reads from. Tests set values,
 * qualities, times and array elements by attribute index and read them back through typed getters,
 * GetValue, element getters and an enumerator. They also check that the int overloads copy from
 * another attribute and that CustomEnum converts to both int and string. Each test builds its
 * client with a different id so that their values stay apart.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using ElleLix.QuickScript.Runtime;
using ElleLix.Scripting;
using Xunit;

namespace Tests.Scripting
{
    // MxClient over the ScriptRuntime stand-in; each test uses its own client id.
    public class MxClientTests
    {
        [Fact]
        public void WritesReadsAndBindsThroughTheRuntime()
        {
            var client = new MxClient(101);
            client.Set(1, 3.5, DataQuality.Uncertain);
            Assert.Equal(3.5, client.GetDouble(1));
            Assert.Equal(DataQuality.Uncertain, client.GetQuality(1));

            var when = new DateTime(2026, 12, 13, 20, 54, 45, DateTimeKind.Local);
            // Given two times, GetTime reads back the first.
            client.Set(2, when, when.AddMinutes(1), DataQuality.Good);
            Assert.Equal(when, client.GetTime(2));
            // A date at or before the FILETIME epoch is sent as 0 instead of throwing.
            client.Set(2, default(DateTime), DataQuality.Good);
            Assert.Equal(DateTime.FromFileTime(0), client.GetTime(2));

            // The cast selects the object overload; an array written at element 1 fills
            // consecutive elements, so element 1 holds 7 and element 2 holds 8.
            client.SetElement(3, 1, (object)new[] { 7, 8 });
            Assert.Equal(7, client.GetValueElement(3, 1));
            Assert.Equal(8, client.GetValueElement(3, 2));

            // Binding a name returns 0 and binding null returns -1.
            Assert.Equal(0, client.BindTo(4, "Tank.Level"));
            Assert.Equal(-1, client.BindTo(4, null));
        }

        [Fact]
        public void ValueTypeFollowsTheNativeDataType()
        {
            var client = new MxClient(102);
            // Each value goes to the attribute matching its position, from 0 to 5.
            var values = new object[] { 2.5, 7, true, "Hello", TimeSpan.FromSeconds(1), 1.5f };
            for (int i = 0; i < values.Length; i++)
                client.Set(i, values[i], DataQuality.Good);
            // float has no setter of its own and is written as text.
            Assert.Equal(new object[] { 2.5, 7, true, "Hello", TimeSpan.FromSeconds(1), "1.5" },
                Array.ConvertAll(new[] { 0, 1, 2, 3, 4, 5 }, i => client.GetValue(i)));
            // An attribute never written reads as null.
            Assert.Null(client.GetValue(99));
        }

        [Fact]
        public void IntOverloadsCopyTheSourceAttribute()
        {
            var client = new MxClient(103);
            client.Set(5, "copied", DataQuality.Bad);
            // With an int as the value, Set and SetElement copy attribute 5's value and quality
            // instead of storing the number.
            client.Set(6, 5);
            client.SetElement(7, 2, 5);
            Assert.Equal("copied", client.GetString(6));
            Assert.Equal(DataQuality.Bad, client.GetQuality(6));
            Assert.Equal("copied", client.GetStringElement(7, 2));
        }

        [Fact]
        public void EnumeratorReadsEachElementByItsType()
        {
            var client = new MxClient(104);
            // The object casts pick the overload that stores the value; without it, SetElement
            // with 4 would copy from attribute 4.
            client.SetElement(1, 1, (object)2.5);
            client.SetElement(1, 2, (object)true);
            client.SetElement(1, 3, (object)"s");
            client.SetElement(1, 4, (object)4);
            var read = new List<object>();
            // The enumerator walks the elements of attribute 1 in order and is disposed through
            // IDisposable once read.
            IEnumerator e = client.GetEnumerator(1);
            while (e.MoveNext()) read.Add(e.Current);
            ((IDisposable)e).Dispose();
            Assert.Equal(new object[] { 2.5, true, "s", 4 }, read);
        }

        [Fact]
        public void CustomEnumConvertsToIntAndString()
        {
            var value = new CustomEnum(2, "Running");
            // CustomEnum converts implicitly to its ordinal and to its name.
            int ordinal = value;
            string name = value;
            Assert.Equal(2, ordinal);
            Assert.Equal("Running", name);
        }
    }
}
