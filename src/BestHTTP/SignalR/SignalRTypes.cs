/*
 * Declares the SignalR client's state, message and request enumerations, plus the delegate and
 * interface contracts that connection, hub, authentication, encoder and transport code plug into;
 * none of these members carry logic of their own.
 */
using System.Collections.Generic;

namespace BestHTTP.SignalR
{
    /// <summary>
    /// Seven connection states numbered 0 to 6, so a zero-initialised field reads as Initial.
    /// </summary>
    public enum ConnectionStates
    {
        Initial = 0,
        Authenticating = 1,
        Negotiating = 2,
        Connecting = 3,
        Connected = 4,
        Reconnecting = 5,
        Closed = 6,
    }

    /// <summary>
    /// Message kinds from KeepAlive at 0 to Progress at 6; IServerMessage.Type reports one of
    /// these.
    /// </summary>
    public enum MessageTypes
    {
        KeepAlive = 0,
        Data = 1,
        Multiple = 2,
        Result = 3,
        Failure = 4,
        MethodCall = 5,
        Progress = 6,
    }

    public delegate void OnClosedDelegate(Connection connection);

    public delegate void OnConnectedDelegate(Connection connection);

    /// <summary>
    /// Shares its name with the ServerSentEvents OnErrorDelegate, but the two are separate types in
    /// separate namespaces, so a file that imports both must qualify the name.
    /// </summary>
    public delegate void OnErrorDelegate(Connection connection, string error);

    public delegate void OnNonHubMessageDelegate(Connection connection, object data);

    /// <summary>
    /// Receives the HTTPRequest together with its RequestTypes value, so one handler can treat each
    /// request kind differently.
    /// </summary>
    public delegate void OnPrepareRequestDelegate(Connection connection, HTTPRequest req, RequestTypes type);

    public delegate void OnStateChanged(Connection connection, ConnectionStates oldState, ConnectionStates newState);

    /// <summary>
    /// Backed by a byte; values rise from 0 to 2 in the same order as the version numbers in the
    /// member names.
    /// </summary>
    public enum ProtocolVersions : byte
    {
        Protocol_2_0 = 0,
        Protocol_2_1 = 1,
        Protocol_2_2 = 2,
    }

    /// <summary>
    /// Eight request kinds numbered 0 to 7; OnPrepareRequestDelegate and
    /// IAuthenticationProvider.PrepareRequest both receive one of these.
    /// </summary>
    public enum RequestTypes
    {
        Negotiate = 0,
        Connect = 1,
        Start = 2,
        Poll = 3,
        Send = 4,
        Reconnect = 5,
        Abort = 6,
        Ping = 7,
    }

    public enum TransportTypes
    {
        WebSocket = 0,
        ServerSentEvents = 1,
        LongPoll = 2,
    }
}

namespace BestHTTP.SignalR.Authentication
{
    /// <summary>
    /// Pairs a success event and a failure event with StartAuthentication, and receives each
    /// outgoing request with its RequestTypes through PrepareRequest.
    /// </summary>
    public interface IAuthenticationProvider
    {
        event OnAuthenticationSuccededDelegate OnAuthenticationSucceded;
        event OnAuthenticationFailedDelegate OnAuthenticationFailed;

        bool IsPreAuthRequired { get; }

        void StartAuthentication();

        void PrepareRequest(HTTPRequest request, RequestTypes type);
    }

    public delegate void OnAuthenticationFailedDelegate(IAuthenticationProvider provider, string reason);

    public delegate void OnAuthenticationSuccededDelegate(IAuthenticationProvider provider);
}

namespace BestHTTP.SignalR.Hubs
{
    using BestHTTP.SignalR.Messages;

    /// <summary>
    /// Couples a hub to a settable Connection; outgoing calls go through Call, while incoming
    /// traffic arrives through OnMethod for a MethodCallMessage and OnMessage for an
    /// IServerMessage.
    /// </summary>
    public interface IHub
    {
        Connection Connection { get; set; }

        void Call(ClientMessage msg);

        /// <summary>
        /// Takes a ulong, the same type as IHubMessage.InvocationId.
        /// </summary>
        bool HasSentMessageId(ulong id);

        void Close();

        void OnMethod(MethodCallMessage msg);

        void OnMessage(IServerMessage msg);
    }

    public delegate void OnMethodCallCallbackDelegate(Hub hub, MethodCallMessage methodCall);

    /// <summary>
    /// The params array lets a handler be invoked with any number of arguments after the method
    /// name.
    /// </summary>
    public delegate void OnMethodCallDelegate(Hub hub, string method, params object[] args);

    public delegate void OnMethodFailedDelegate(Hub hub, ClientMessage originalMessage, FailureMessage error);

    public delegate void OnMethodProgressDelegate(Hub hub, ClientMessage originialMessage, ProgressMessage progress);

    public delegate void OnMethodResultDelegate(Hub hub, ClientMessage originalMessage, ResultMessage result);
}

namespace BestHTTP.SignalR.JsonEncoders
{
    /// <summary>
    /// Decodes JSON text into a string-keyed dictionary, unlike the SocketIO IJsonEncoder of the
    /// same name, which yields a list.
    /// </summary>
    public interface IJsonEncoder
    {
        string Encode(object obj);

        IDictionary<string, object> DecodeMessage(string json);
    }
}

namespace BestHTTP.SignalR.Messages
{
    public interface IHubMessage
    {
        ulong InvocationId { get; }
    }

    public interface IServerMessage
    {
        MessageTypes Type { get; }

        /// <summary>
        /// Parse takes an untyped object, so each implementation has to check or cast what it
        /// receives.
        /// </summary>
        void Parse(object data);
    }
}

namespace BestHTTP.SignalR.Transports
{
    public delegate void OnTransportStateChangedDelegate(TransportBase transport, TransportStates oldState, TransportStates newState);
}
