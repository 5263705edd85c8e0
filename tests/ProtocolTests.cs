/*
 * Round-trips a balance game event through protobuf binary encoding and checks that its type comes
 * from the CubegamesEventsReflection descriptor and that it prints as expected.
 */
using Google.Protobuf;
using Xunit;
using ZalmeNo.Internal.Proto.CubeGames;

namespace Tests
{
	public class ProtocolTests
	{
		[Fact]
		public void GameEventReadsBackAndPrintsThroughTheCommittedDescriptor()
		{
			var gameEvent = new PGameEvent { Balance = new PGameEventBalance { Place = 1, Referrer = 1001, Amount = -500 } };

			var back = PGameEvent.Parser.ParseFrom(gameEvent.ToByteArray());

			Assert.Same(CubegamesEventsReflection.Descriptor, PGameEvent.Descriptor.File);
			Assert.Equal(gameEvent, back);
			// Referrer and amount are quoted because protobuf JSON writes 64-bit integers as
			// strings; place is unquoted, so it is not a 64-bit field.
			Assert.Equal("{ \"balance\": { \"place\": 1, \"referrer\": \"1001\", \"amount\": \"-500\" } }", back.ToString());
		}
	}
}
