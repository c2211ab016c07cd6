/*
 * Serializes a pilot game response, parses the bytes with the parser found by name in the file
 * descriptor, and checks that the parsed message equals the original.
 */
using Google.Protobuf;
using Google.Protobuf.Reflection;
using Xunit;
using ZalmeNo.Internal.Proto.CubeGames;

public class PilotProtocolTests
{
    [Fact]
    public void ResponseRoundTripsThroughTheHoldersDescriptor()
    {
        var response = new PPilotGameResponse
        {
            Status = PPilotStatus.Ok,
            State = new PPilotState { Id = 7, Tick = 42, MultAccel = 1.5f },
            Bets = { new PPilotBet { Place = 1, Bet = 100 }, new PPilotBet { Place = 2, Bet = 250, Status = PPilotBetStatus.Win } },
        };

        var type = CubegamesPilotReflection.Descriptor.FindTypeByName<MessageDescriptor>("PPilotGameResponse");
        var parsed = type.Parser.ParseFrom(response.ToByteArray());

        // Generated messages compare field by field, so this equality covers the nested state and
        // both bets.
        Assert.Same(CubegamesPilotReflection.Descriptor, PPilotGameResponse.Descriptor.File);
        Assert.Equal(response, parsed);
    }
}
