// Stands in for the HTTP plug-in's Response (namespace HTTP): status, body and headers of an answer.
using System.Collections.Generic;
using System.Net.Http;
using System.Text;

namespace HTTP {
	public class Response {
		public int status;
		public byte[] Bytes;

		readonly Dictionary<string, string> headers = new Dictionary<string, string>(System.StringComparer.OrdinalIgnoreCase);

		public Response(int status, HttpResponseMessage answer, byte[] bytes) {
			this.status = status;
			Bytes = bytes;
			foreach (KeyValuePair<string, IEnumerable<string>> h in answer.Headers) {
				headers[h.Key] = string.Join(", ", h.Value);
			}
			foreach (KeyValuePair<string, IEnumerable<string>> h in answer.Content.Headers) {
				headers[h.Key] = string.Join(", ", h.Value);
			}
		}

		/// <summary>The body as UTF-8 text.</summary>
		public string Text {
			get { return Bytes == null ? string.Empty : Encoding.UTF8.GetString(Bytes); }
		}

		/// <summary>The header's value, or an empty string when the answer has none.</summary>
		public string GetHeader(string name) {
			string value;
			return headers.TryGetValue(name, out value) ? value : string.Empty;
		}
	}
}
