// Stands in for the BestHTTP types that src's BestHTTP fragments name but nothing uses: empty declarations.
namespace BestHTTP
{
	/// <summary>
	/// All bodies are empty, unlike BestHTTP's types: no members, and the enums define no values.
	/// </summary>
	internal class ConnectionBase { }
	public class HTTPRequest { }
	public class HTTPResponse { }
}

namespace BestHTTP.ServerSentEvents
{
	public class EventSource { }
	public sealed class Message { }
}

namespace BestHTTP.SignalR
{
	public sealed class Connection { }
	public enum TransportStates { }
}

namespace BestHTTP.SignalR.Hubs
{
	public class Hub { }
}

namespace BestHTTP.SignalR.Messages
{
	public struct ClientMessage { }
	public sealed class FailureMessage { }
	public sealed class MethodCallMessage { }
	public sealed class ProgressMessage { }
	public sealed class ResultMessage { }
}

namespace BestHTTP.SignalR.Transports
{
	public abstract class TransportBase { }
}

namespace BestHTTP.WebSocket
{
	public sealed class WebSocket { }
}

namespace BestHTTP.WebSocket.Frames
{
	public class WebSocketFrameReader { }
	public enum WebSocketFrameTypes : byte { }
}
