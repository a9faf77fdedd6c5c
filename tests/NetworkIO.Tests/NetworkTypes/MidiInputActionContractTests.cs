using PRIRORA.NetworkTypes.InputActionLib;
using PRIRORA.NetworkTypes.MidiLib;
using ProtoBuf;
using Xunit;

/// <summary>
/// A MIDI input action's settings go over the wire as the base InputActionEventArgs; the message
/// that comes back must still match on content whatever the channel, and only exactly on its own.
/// </summary>
public class MidiInputActionContractTests
{
    [Fact]
    public void MidiActionSentAsBaseKeepsMessageThatMatchesAnyChannelButExactOnlyOnItsOwn()
    {
        var sent = new MidiInputActionEventArgs(new MidiMessage(MidiMessage.Command.NoteOn, 2, 60, 100), true, false, true);

        var received = Assert.IsType<MidiInputActionEventArgs>(Serializer.DeepClone<InputActionEventArgs>(sent));

        Assert.True(received.Valid && received.Armed && received.RespondToAllChannels);
        var otherChannel = new MidiMessage(MidiMessage.Command.NoteOn, 9, 60, 100);
        Assert.True(received.Message.SameMessageAnyChannel(otherChannel));
        Assert.NotEqual(0, received.Message.CompareTo(otherChannel));
        Assert.Equal(0, received.Message.CompareTo(new MidiMessage(MidiMessage.Command.NoteOn, 2, 60, 100)));
        Assert.False(received.Message.SameMessageAnyChannel(new MidiMessage(MidiMessage.Command.NoteOn, 2, 61, 100)));
    }
}
