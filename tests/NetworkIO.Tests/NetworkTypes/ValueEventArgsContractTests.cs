using System.IO;
using PRIRORA.NetworkTypes;
using ProtoBuf.Meta;
using Xunit;

/// <summary>
/// The protobuf contracts of the value event args, registered the way the network utilities
/// register them (the base in RuntimeTypeModel.Default, CompileInPlace, then every known type).
/// </summary>
public class ValueEventArgsContractTests
{
    private static RuntimeTypeModel RegisteredModel()
    {
        var model = RuntimeTypeModel.Default;
        if (model[typeof(ValueEventArgs)] == null)
            model.Add(typeof(ValueEventArgs), true);
        model.CompileInPlace();
        foreach (var type in ValueEventArgs.GetKnownTypes())
            Assert.NotNull(model[type]);
        return model;
    }

    [Fact]
    public void ValueSentAsBaseComesBackAsSameSubtypeAndValue()
    {
        var model = RegisteredModel();
        ValueEventArgs sent = new IntValueEventArgs(42);

        ValueEventArgs received;
        using (var stream = new MemoryStream())
        {
            model.Serialize(stream, sent);
            stream.Position = 0;
            received = (ValueEventArgs) model.Deserialize(stream, null, typeof(ValueEventArgs));
        }

        var intArgs = Assert.IsType<IntValueEventArgs>(received);
        Assert.Equal(42, intArgs.IntValue);
        Assert.Equal(sent, received);
    }

    [Fact]
    public void GenericValueSentWithoutAValueComesBackWithoutOne()
    {
        // A null value is sent as an empty payload.
        var model = RegisteredModel();

        ValueEventArgs received;
        using (var stream = new MemoryStream())
        {
            model.Serialize(stream, new GenericValueEventArgs(null));
            stream.Position = 0;
            received = (ValueEventArgs) model.Deserialize(stream, null, typeof(ValueEventArgs));
        }

        var genericArgs = Assert.IsType<GenericValueEventArgs>(received);
        Assert.Null(genericArgs.Value);
        Assert.Equal("NULL", genericArgs.ToDisplayString());
    }

    [Fact]
    public void FunctionIdHashMatchesHashOfItsPartsAndTellsRegularFromIndex()
    {
        // The assigner files functions under HashU64 and finds them by hashing the parts.
        var id = new FunctionId("Gain", AssignerRegularity.PerChan, 1, 2);

        Assert.Equal(id.HashU64, FunctionId.GetHashCodeU64("Gain", AssignerRegularity.PerChan, 1, 2));
        Assert.NotEqual(id.HashU64, new FunctionId("Gain", AssignerRegularity.PerChan, 2, 1).HashU64);
        Assert.Equal(id, new FunctionId("Gain", AssignerRegularity.PerChan, 1, 2));
    }
}
