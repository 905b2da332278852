// Stands in for BestHTTP's Socket.IO client over the NuGet package SocketIOClient; every callback runs on the main thread.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using BestHTTP.SocketIO.Events;
using SocketIOClient;
using SocketIOClient.Common;
using UnityEngine;

namespace BestHTTP.SocketIO
{
	public enum SocketIOEventTypes { Connect = 0, Disconnect = 1, Error = 4 }

	public sealed class Packet { }

	public sealed class Error
	{
		public readonly string Message;

		public Error(string message) { Message = message; }

		public override string ToString() { return Message; }
	}

	public sealed class SocketOptions
	{
		public bool AutoConnect = true;
		public int ReconnectionAttempts = int.MaxValue;
		public TimeSpan Timeout = TimeSpan.FromSeconds(20);
	}

	public sealed class Socket
	{
		readonly SocketManager manager;
		readonly Dictionary<string, List<SocketIOCallback>> callbacks = new Dictionary<string, List<SocketIOCallback>>();

		internal Socket(SocketManager manager) { this.manager = manager; }

		public void On(string eventName, SocketIOCallback callback)
		{
			if (!callbacks.TryGetValue(eventName, out List<SocketIOCallback> list)) callbacks[eventName] = list = new List<SocketIOCallback>();
			list.Add(callback);
		}

		public void On(SocketIOEventTypes type, SocketIOCallback callback)
		{
			On(type.ToString().ToLowerInvariant(), callback);
		}

		public Socket Emit(string eventName, params object[] args)
		{
			manager.Send(eventName, args);
			return this;
		}

		internal void Raise(string eventName, params object[] args)
		{
			if (callbacks.TryGetValue(eventName, out List<SocketIOCallback> list))
				foreach (SocketIOCallback callback in list.ToArray()) callback(this, null, args);
		}
	}

	// One connection attempt (what BestHTTP does with the game's ReconnectionAttempts = 1); a failure raises
	// "error" while Opening, then closes. Closing an open manager raises "disconnect", as BestHTTP does.
	public sealed class SocketManager
	{
		public enum States { Initial, Closed, Opening, Open }

		public States State { get; private set; }
		public Socket Socket { get; private set; }

		readonly SocketIOClient.SocketIO io;
		readonly CancellationTokenSource cancel = new CancellationTokenSource();
		Task sending = Task.CompletedTask;

		// BestHTTP's URI carries the engine path (http://host:port/socket.io/); SocketIOClient takes it as Path.
		public SocketManager(Uri uri, SocketOptions options)
		{
			Socket = new Socket(this);
			io = new SocketIOClient.SocketIO(new Uri(uri.GetLeftPart(UriPartial.Authority)), new SocketIOOptions
			{
				Path = uri.AbsolutePath.TrimEnd('/'),
				ConnectionTimeout = options.Timeout,
				Reconnection = false,
				Transport = TransportProtocol.WebSocket,
			});
			// The client library may hand on events before its connect event: they wait for it, as on the wire.
			List<Action> early = new List<Action>();
			object gate = new object();
			io.OnConnected += (s, e) => Post(() => { State = States.Open; Socket.Raise("connect"); lock (gate) { early.ForEach(a => a()); early = null; } });
			io.OnDisconnected += (s, reason) => Post(Close);
			io.OnError += (s, message) => Post(() => Fail(message));
			io.OnAny((name, ctx) =>
			{
				object[] args = ((List<object>)MiniJSON.Json.Deserialize(ctx.RawText)).Skip(1).ToArray();
				Action raise = () => Socket.Raise(name, args);
				lock (gate)
					if (early != null) { early.Add(raise); return Task.CompletedTask; }
				Post(raise);
				return Task.CompletedTask;
			});
			if (options.AutoConnect) Open();
		}

		public void Open()
		{
			if (State != States.Initial) return;
			State = States.Opening;
			io.ConnectAsync(cancel.Token).ContinueWith(t =>
			{
				if (!t.IsCompletedSuccessfully) Post(() => Fail(t.IsCanceled ? "timed out" : t.Exception.GetBaseException().Message));
			});
		}

		public void Close()
		{
			if (State == States.Closed) return;
			bool open = State == States.Open;
			State = States.Closed;
			cancel.Cancel();
			io.DisconnectAsync().ContinueWith(t => io.Dispose());
			if (open) Socket.Raise("disconnect");
		}

		internal void Send(string eventName, object[] args)
		{
			sending = sending.ContinueWith(t => io.EmitAsync(eventName, args)).Unwrap();
		}

		void Fail(string message)
		{
			Socket.Raise("error", new Error(message));
			Close();
		}

		// Events of a closed manager are dropped.
		void Post(Action action)
		{
			EngineHost.Post(() => { if (State != States.Closed) action(); });
		}
	}
}
