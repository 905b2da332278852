/*
 * Callback signatures that a WebSocket raises for open, text, binary, close, error and
 * partial-frame events, plus the contract for objects that turn an outgoing frame into bytes.
 */
using System;

namespace BestHTTP.WebSocket
{
    public delegate void OnWebSocketBinaryDelegate(WebSocket webSocket, byte[] data);

    /// <summary>
    /// The close code arrives as a ushort alongside a text message.
    /// </summary>
    public delegate void OnWebSocketClosedDelegate(WebSocket webSocket, ushort code, string message);

    public delegate void OnWebSocketErrorDelegate(WebSocket webSocket, Exception ex);

    public delegate void OnWebSocketErrorDescriptionDelegate(WebSocket webSocket, string reason);

    public delegate void OnWebSocketIncompleteFrameDelegate(WebSocket webSocket, BestHTTP.WebSocket.Frames.WebSocketFrameReader frame);

    public delegate void OnWebSocketMessageDelegate(WebSocket webSocket, string message);

    public delegate void OnWebSocketOpenDelegate(WebSocket webSocket);
}

namespace BestHTTP.WebSocket.Frames
{
    /// <summary>
    /// Get returns the frame as a byte array; Type reports its WebSocketFrameTypes value.
    /// </summary>
    public interface IWebSocketFrameWriter
    {
        WebSocketFrameTypes Type { get; }

        byte[] Get();
    }
}
