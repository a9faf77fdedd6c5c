using System;
using System.Linq;
using System.Reflection;
using System.Runtime.Serialization;
using DanteFacade;
using DanteFacade.ConMon;
using PRIRORA.WelveZo;
using PRIRORA.WelveZo.Implementation;
using PRIRORA.WelveZo.Implementation.Messaging;
using PRIRORA.WelveZo.Implementation.Operations;
using Xunit;
using Version = PRIRORA.WelveZo.Version;
using Result = PRIRORA.WelveZo.Implementation.Operations.Result;

namespace NetworkIO.Tests.WelveZoProtocol
{
    public class WelveZoProtocolTests
    {
        static readonly DeviceId Device = new DeviceId(1, 2, 3, 4, 5, 6, 7, 8);

        class UnlistedOperation : Operation { }

        static Arguments Args(Result result, Version protocolVersion, params ParameterStateCollection[] states)
        {
            return new Arguments(result, states) { CommsContract = new CommsContract(protocolVersion, new Version(1, 0)) };
        }

        static ParameterStateCollection Channel(ParameterId id, uint channel, object state)
        {
            return new ParameterStateCollection(id, new ParameterData[] { new ParameterChannelData(channel, state) });
        }

        static TxMessage[] Compose<TOperation>(Arguments arguments) where TOperation : Operation
        {
            return MessageComposer.Instance.ComposeMessages<TOperation>(arguments, "test", true, "device");
        }

        static void SetProperty(object target, string name, object value)
        {
            target.GetType().GetField("<" + name + ">k__BackingField", BindingFlags.Instance | BindingFlags.NonPublic).SetValue(target, value);
        }

        // A control message from Device, as the ConMon client hands it to the vendor handler.
        static Instruction Receive(MessagePayload payload)
        {
            var head = (MessageHead)FormatterServices.GetUninitializedObject(typeof(MessageHead));
            SetProperty(head, "SourceDeviceId", Device);
            var message = (RxMessage)FormatterServices.GetUninitializedObject(typeof(RxMessage));
            SetProperty(message, "Head", head);
            SetProperty(message, "Payload", payload);

            Instruction received = null;
            EventHandler<InstructionEventArgs> handler = (sender, e) =>
            {
                Assert.Equal(ChannelType.Control, e.ChannelType);
                received = e.Instruction;
            };
            MessageHandler.Instance.ReceivedInstruction += handler;
            try
            {
                typeof(MessageHandler).GetMethod("HandleControlMessage", BindingFlags.Instance | BindingFlags.NonPublic)
                    .Invoke(MessageHandler.Instance, new object[] { message });
            }
            finally
            {
                MessageHandler.Instance.ReceivedInstruction -= handler;
            }
            return received;
        }

        [Fact]
        public void ASetComposedForAChannelIsDecodedBackByTheHandler()
        {
            var messages = Compose<SetParameterOperation>(Args(Result.Set, ProtocolVersions.VersionOneDotFour,
                Channel(ParameterId.PhantomPowerState, 3, true)));

            var message = Assert.Single(messages);
            Assert.Equal("device", message.DestinationDeviceName);
            var instruction = Receive(message.Payload);
            Assert.Equal(Device, instruction.DeviceId);
            Assert.Equal(Result.Set, instruction.OperationArguments.Result);
            var states = Assert.Single(instruction.OperationArguments.ParameterStates);
            Assert.Equal(ParameterId.PhantomPowerState, states.ParameterId);
            var data = Assert.IsType<ParameterChannelData>(Assert.Single(states.States));
            Assert.Equal(3u, data.Channel);
            Assert.Equal(true, data.State);
        }

        [Fact]
        public void ASetTooLargeForOneMessageIsSplitIntoPayloadsThatEachFitTheDevice()
        {
            var states = Enumerable.Range(1, 200).Select(channel => (ParameterData)new ParameterChannelData((uint)channel, true)).ToArray();
            var messages = Compose<SetParameterOperation>(Args(Result.Set, ProtocolVersions.VersionOneDotFour,
                new ParameterStateCollection(ParameterId.PhantomPowerState, states)));

            Assert.Equal(2, messages.Length);
            Assert.All(messages, message => Assert.InRange((uint)message.Payload.Data.Length, 1u, MessagePayload.MaxControlSizeBytes));
        }

        [Fact]
        public void ARequestNamesItsParameterWithoutValuesAndAnUnknownParameterIsSkipped()
        {
            var messages = Compose<RequestParameterOperation>(Args(Result.Get, ProtocolVersions.VersionOneDotFour,
                new ParameterStateCollection(ParameterId.OperatingLevel),
                new ParameterStateCollection((ParameterId)9999)));

            Assert.Equal(2, messages.Length);
            var known = Receive(messages[0].Payload).OperationArguments;
            Assert.Equal(Result.Get, known.Result);
            var states = Assert.Single(known.ParameterStates);
            Assert.Equal(ParameterId.OperatingLevel, states.ParameterId);
            Assert.Empty(states.States);
            Assert.Empty(Receive(messages[1].Payload).OperationArguments.ParameterStates);
        }

        // One of the two parts of a device's Update (op code 3, protocol 1.4): a per-channel bool and its result code.
        static MessagePayload UpdatePart(uint index, ParameterId id, uint channel, uint value)
        {
            var entry = new uint[] { channel, value, (uint)ResultCode.Ok };
            var words = new uint[] { 0x00010004, 0x00010000, 77, 2, index, 3, (uint)id, (uint)ResultCode.Ok, 3, entry.CalculateChecksum() }.Concat(entry);
            return new MessagePayload(words.SelectMany(word => Enumerable.Reverse(BitConverter.GetBytes(word))).ToArray());
        }

        [Fact]
        public void TheTwoPartsOfAnUpdateAreHeldUntilBothHaveCome()
        {
            Assert.Null(Receive(UpdatePart(1, ParameterId.OutputMute, 2, 0)));
            var instruction = Receive(UpdatePart(0, ParameterId.InputMute, 1, 1));

            Assert.Equal(Result.Update, instruction.OperationArguments.Result);
            var states = instruction.OperationArguments.ParameterStates;
            Assert.Equal(new[] { ParameterId.InputMute, ParameterId.OutputMute }, states.Select(s => s.ParameterId).ToArray());
            Assert.Equal(new object[] { true, false }, states.Select(s => s.States.Single().State));
        }

        [Fact]
        public void ANewerMajorProtocolVersionIsRejectedAndTheInitialVersionIsUnderstood()
        {
            var newer = Compose<SetParameterOperation>(Args(Result.Set, new Version(2, 0),
                Channel(ParameterId.PadState, 1, false)));
            Assert.Equal(Result.UnsupportedProtocolVersion, Receive(newer.Single().Payload).OperationArguments.Result);

            var initial = Compose<SetParameterOperation>(Args(Result.Set, ProtocolVersions.InitialVersion,
                Channel(ParameterId.PadState, 1, false)));
            var states = Receive(initial.Single().Payload).OperationArguments.ParameterStates.Single();
            Assert.Equal(false, states.States.Single().State);
        }

        [Fact]
        public void APayloadWhoseDataDoesNotMatchItsChecksumIsRejected()
        {
            var data = Compose<SetParameterOperation>(Args(Result.Set, ProtocolVersions.VersionOneDotFour,
                Channel(ParameterId.PhantomPowerState, 3, true))).Single().Payload.Data;
            data[data.Length - 1] ^= 0xFF;

            Assert.Equal(Result.BadChecksum, Receive(new MessagePayload(data)).OperationArguments.Result);
        }

        [Fact]
        public void TheDependencyOrderHoldsEachParameterOnceAfterItsDependencies()
        {
            var order = ParameterIdHelpers.DependencyOrdered.ToList();

            Assert.Equal(order.Distinct().Count(), order.Count);
            Assert.All(order, id => Assert.All(ParameterIdHelpers.GetDependencies(id), dependency => Assert.True(order.IndexOf(dependency) < order.IndexOf(id))));
        }

        [Fact]
        public void AnOperationTheContainerDoesNotHoldCannotBeComposed()
        {
            Assert.Throws<NotSupportedException>(() => Compose<UnlistedOperation>(Args(Result.Get, ProtocolVersions.VersionOneDotFour,
                new ParameterStateCollection(ParameterId.OperatingLevel))));
        }
    }
}
