// Every network message of the game survives a round trip through NetworkWriter and NetworkReader.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using UnityEngine.Networking;
using Xunit;

/// <summary>
/// Finds every concrete MessageBase type in the assembly that holds DortezaMessageBase, so a new
/// message class joins both tests below without any edit here.
/// </summary>
public class MessageTests
{
    // every message class of the game, the internal ones included
    static readonly Type[] Messages = typeof(DortezaMessageBase).Assembly.GetTypes()
        .Where(t => typeof(MessageBase).IsAssignableFrom(t) && !t.IsAbstract).ToArray();

    /// <summary>
    /// Theory cases carry the type's simple name rather than the Type, and RoundTripKeepsEveryField
    /// looks it up again with Single, which throws if two message classes share a simple name.
    /// </summary>
    public static IEnumerable<object[]> MessageNames() { return Messages.Select(t => new object[] { t.Name }); }

    // a distinct, non-default value per field, so that a field read in the wrong order shows
    static object Sample(Type type, int n)
    {
        // The non-ASCII letter makes the encoded byte length differ from the character count, so a
        // string length handled in the wrong unit would shift every later field.
        if (type == typeof(string)) return "field " + n + " ü";
        // The offset keeps ints away from zero and from field indices: field 2 gets 1002.
        if (type == typeof(int)) return 1000 + n;
        // A quarter is exact in binary, so the float compares equal after the round trip: field 3
        // gets 3.25f.
        if (type == typeof(float)) return n + 0.25f;
        if (type == typeof(bool)) return true;
        // GetValues is ordered by underlying value, so for an enum of two or more members this
        // picks one above the lowest.
        if (type.IsEnum) { var values = Enum.GetValues(type); return values.GetValue(values.Length - 1); }
        // The pattern wraps when cast to byte: index 40 gives 280, stored as 24.
        if (type == typeof(byte[])) return Enumerable.Range(0, PhotoDataMessage.DATA_SIZE).Select(i => (byte) (i * 7)).ToArray();
        if (type == typeof(ChatMessage)) return new ChatMessage(ChatMessage.SenderType.NOTIFICATION, "hello", "uuid " + n, true);
        // Two entries with different senders and flags, so both list order and each element's
        // fields are checked.
        if (type == typeof(List<ChatMessage>))
            return new List<ChatMessage> {
                new ChatMessage(ChatMessage.SenderType.FATHER, "first", "u1", true),
                new ChatMessage(ChatMessage.SenderType.PLAYER, "second", "u2", false) };
        // Any other field type fails the theory for that message and names the type, so a new
        // field type needs a branch above.
        throw new NotSupportedException(type + " has no sample value");
    }

    [Theory, MemberData(nameof(MessageNames))]
    public void RoundTripKeepsEveryField(string name)
    {
        var type = Messages.Single(t => t.Name == name);
        // Only public instance fields are filled and compared.
        var fields = type.GetFields(BindingFlags.Public | BindingFlags.Instance);
        // Passing true lets a message whose parameterless constructor is not public still be
        // created.
        var sent = (MessageBase) Activator.CreateInstance(type, true);
        // The field index is the sample's n, so each field of the message gets a different value.
        for (int i = 0; i < fields.Length; i++) fields[i].SetValue(sent, Sample(fields[i].FieldType, i));

        var writer = new NetworkWriter();
        sent.Serialize(writer);
        // A fresh instance, so every compared value on it comes from the reader alone.
        var received = (MessageBase) Activator.CreateInstance(type, true);
        received.Deserialize(new NetworkReader(writer.ToArray()));

        foreach (var field in fields) Assert.Equal(field.GetValue(sent), field.GetValue(received));
        // A message without public fields must write no bytes at all.
        if (fields.Length == 0) Assert.Empty(writer.ToArray());
    }

    [Fact]
    public void MessageIdsAreDistinctAndGetMessageIdGivesTheCustomType()
    {
        // Each message type must declare a static MESSAGE_ID whose value is a boxed short: the
        // unboxing cast throws for any other type, and a missing field makes GetField return null.
        var ids = Messages.ToDictionary(t => t, t => (short) t.GetField("MESSAGE_ID").GetValue(null));
        Assert.Equal(ids.Count, ids.Values.Distinct().Count());
        Assert.Equal(CustomMsgTypes.AudioDeviceSelected, new AudioDeviceSelectedMessage().GetMessageID());
        Assert.Equal(CustomMsgTypes.EscapeRoomState, new EscapeRoomStateMessage().GetMessageID());
    }
}
