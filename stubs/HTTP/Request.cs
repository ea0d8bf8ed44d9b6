// Stands in for the HTTP plug-in's Request (namespace HTTP): a real request through HttpClient, answered on the player's main thread.
using System;
using System.Collections.Generic;
using System.Net.Http;
using System.Threading;
using System.Threading.Tasks;
using UnityEngine;

namespace HTTP {
	public class Request {
		static readonly HttpClient client = new HttpClient();

		public string method;
		public string uri;
		public byte[] bytes;
		/// <summary>Set when the server answered, whatever its status.</summary>
		public Response response;
		/// <summary>Set when no answer came (host not found, refused, timed out).</summary>
		public Exception exception;
		public bool isDone;

		readonly List<KeyValuePair<string, string>> headers = new List<KeyValuePair<string, string>>();
		readonly CancellationTokenSource cancel = new CancellationTokenSource();

		public Request(string method, string uri) : this(method, uri, null) {
		}

		public Request(string method, string uri, byte[] bytes) {
			this.method = method;
			this.uri = uri;
			this.bytes = bytes;
		}

		public void SetHeader(string name, string value) {
			headers.Add(new KeyValuePair<string, string>(name, value));
		}

		/// <summary>
		/// Sends the request; completed runs on the main thread in a later frame, once, unless the request was aborted or the player reset.
		/// </summary>
		public void Send(Action<Request> completed) {
			int world = Player.world;
			Task.Run(async () => {
				try {
					HttpRequestMessage message = new HttpRequestMessage(new HttpMethod(method), uri);
					if (bytes != null) {
						message.Content = new ByteArrayContent(bytes);
					}
					foreach (KeyValuePair<string, string> h in headers) {
						if (!message.Headers.TryAddWithoutValidation(h.Key, h.Value)) {
							if (message.Content == null) {
								message.Content = new ByteArrayContent(new byte[0]);
							}
							message.Content.Headers.TryAddWithoutValidation(h.Key, h.Value);
						}
					}
					using (HttpResponseMessage answer = await client.SendAsync(message, cancel.Token)) {
						byte[] body = await answer.Content.ReadAsByteArrayAsync(cancel.Token);
						response = new Response((int)answer.StatusCode, answer, body);
					}
				} catch (Exception e) {
					exception = e;
				}
				isDone = true;
				Player.Post(() => {
					if (!cancel.IsCancellationRequested && completed != null && world == Player.world) {
						completed(this);
					}
				});
			});
		}

		/// <summary>Stops the request; its completion callback will not run.</summary>
		public void Abort() {
			cancel.Cancel();
		}
	}
}
