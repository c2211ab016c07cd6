/*
 * Builds a bet request from the two arguments, serializes it, and parses the bytes back with the
 * descriptor found by name. It prints the size and the JSON, and bad arguments give the usage text
 * and exit code 1.
 */
using System;
using Google.Protobuf;
using ZalmeNo.Internal.Proto.CubeGames;

if (args.Length != 2 || !uint.TryParse(args[0], out var place) || !ulong.TryParse(args[1], out var amount))
{
    Console.Error.WriteLine("usage: PilotProtocol <place> <bet>");
    return 1;
}

var request = new PPilotGameRequest { Bet = new PPilotBet { Place = place, Bet = amount } };
var bytes = request.ToByteArray();
var type = CubegamesPilotReflection.Descriptor.FindTypeByName<Google.Protobuf.Reflection.MessageDescriptor>("PPilotGameRequest");
var parsed = type.Parser.ParseFrom(bytes);
Console.WriteLine($"{bytes.Length} bytes: {JsonFormatter.Default.Format(parsed)}");
return 0;
