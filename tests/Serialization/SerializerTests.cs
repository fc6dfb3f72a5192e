using System;
using System.IO;
using CSLib.Net.Diagnostics;
using CYVEREX.Framework.Serialization;
using Microsoft.Xna.Framework;
using Xunit;
using Assert = Xunit.Assert;

namespace Tests.Serialization
{
    public class SerializerTests
    {
        [Fact]
        public void SaveFileValuesRoundTripInOrder()
        {
            // A fresh random Guid each run, so the round trip rests on no fixed bytes.
            var guid = Guid.NewGuid();
            var stream = new MemoryStream();
            var writer = new BinaryWriter(stream);
            RectangleSerializer.Serialize(new Rectangle(1, -2, 30, 40), writer);
            Vector2Serializer.Serialize(new Vector2(1.5f, -2.25f), writer);
            TimeSpanSerializer.Serialize(TimeSpan.FromSeconds(90.5), writer);
            GuidSerializer.Serialize(guid, writer);
            // Flush so that Length counts everything written.
            writer.Flush();

            // Rectangle 16, Vector2 8, TimeSpan 8, Guid 4 + 16.
            Assert.Equal(52, stream.Length);

            // Read back in the order written. The values carry no tags, so any other order would
            // misread them.
            stream.Position = 0;
            var reader = new BinaryReader(stream);
            Assert.Equal(new Rectangle(1, -2, 30, 40), RectangleSerializer.Deserialize(reader));
            Assert.Equal(new Vector2(1.5f, -2.25f), Vector2Serializer.Deserialize(reader));
            Assert.Equal(TimeSpan.FromSeconds(90.5), TimeSpanSerializer.Deserialize(reader));
            Assert.Equal(guid, GuidSerializer.Deserialize(reader));
        }

        [Fact]
        public void TruncatedGuidFails()
        {
            // A little-endian length of 16, followed by only three bytes.
            var reader = new BinaryReader(new MemoryStream(new byte[] { 16, 0, 0, 0, 1, 2, 3 }));
            // The short Guid surfaces as ArgumentException, not as an end of stream error.
            Assert.Throws<ArgumentException>(() => GuidSerializer.Deserialize(reader));
        }
    }

    public class ValidateTests
    {
        [Fact]
        public void ArgumentChecksThrowWithTheArgumentName()
        {
            var nullError = Assert.Throws<ArgumentNullException>(() => Validate.ArgumentNotNull(null, "item"));
            Assert.Equal("item", nullError.ParamName);
            // Whitespace alone is treated like null here and throws ArgumentNullException.
            Assert.Throws<ArgumentNullException>(() => Validate.ArgumentNotNullOrWhiteSpace("  ", "name"));
            // Passing calls have no assert, so the test fails only if they throw.
            Validate.ArgumentNotNullOrWhiteSpace("a", "name");
        }

        [Fact]
        public void ConditionChecksFormatTheirMessage()
        {
            var error = Assert.Throws<InvalidOperationException>(() => Validate.IsFalse(true, "value {0}", 7));
            // The arguments are formatted into the message.
            Assert.Equal("value 7", error.Message);
            Assert.Throws<InvalidOperationException>(() => Validate.IsNotNull(null, "missing"));
            Validate.IsFalse(false, "never");
        }

        [Fact]
        public void CollectionChecks()
        {
            var items = new[] { 1, 2, 3 };
            CollectionValidate.Contains(items, i => i == 2, "absent");
            CollectionValidate.NotContains(items, i => i == 4, "present");
            CollectionValidate.IsNotEmpty(items, "empty");

            // An empty collection fails Contains even with a predicate that is always true.
            Assert.Throws<InvalidOperationException>(() => CollectionValidate.Contains(new int[0], i => true, "absent"));
            Assert.Throws<InvalidOperationException>(() => CollectionValidate.NotContains(items, i => i == 3, "present"));
            Assert.Throws<InvalidOperationException>(() => CollectionValidate.IsNotEmpty(new int[0], "empty"));
        }
    }
}
