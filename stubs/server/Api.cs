// Stand-in for the scoring web service's request handling: an endpoint is "api/{type}", takes a JSON body (POST) or a query (GET), checks the api-token header and answers JSON.
using System;
using System.IO;
using System.Linq;
using System.Text.Json.Nodes;
using System.Threading.Tasks;
using Microsoft.AspNetCore.Builder;
using Microsoft.AspNetCore.Http;

namespace CYDEVEX.Server
{
	/// <summary>One request as a handler sees it.</summary>
	public class Call
	{
		/// <summary>The POST body ({} for a GET or an empty body).</summary>
		public JsonObject Body { get; set; }
		public IQueryCollection Query { get; set; }
		/// <summary>The api-token's user (null on an endpoint that needs none and got none).</summary>
		public JsonObject User { get; set; }
		public Store Store => ServerApp.Store;

		/// <summary>A body value as text (numbers and booleans as their JSON text), null when absent.</summary>
		public string Text(string key) => Store.Text(Body[key]);
		public bool Flag(string key) => Body[key] != null && Text(key) == "true";
		public string Arg(string key) => Query[key].FirstOrDefault();
	}

	public static class Api
	{
		/// <summary>
		/// POST /api/{type}. With token (the default) a call without a valid api-token answers a
		/// failure, and one whose session a later login ended answers duplicate_session; without it
		/// the handler still gets the token's user when there is one.
		/// </summary>
		public static void Post(WebApplication app, string type, Func<Call, JsonNode> handler, bool token = true)
		{
			app.MapPost("/api/" + type, context => Handle(context, handler, token));
		}

		/// <summary>GET /api/{type}?..., as Post.</summary>
		public static void Get(WebApplication app, string type, Func<Call, JsonNode> handler, bool token = true)
		{
			app.MapGet("/api/" + type, context => Handle(context, handler, token));
		}

		/// <summary>
		/// A new object with copies of these keys of a stored object (a stored node can't be put in
		/// a reply as is: it already has a parent). Missing keys become null.
		/// </summary>
		public static JsonObject Pick(JsonObject from, params string[] keys)
		{
			var json = new JsonObject();
			foreach (var key in keys)
				json[key] = from?[key]?.DeepClone();
			return json;
		}

		/// <summary>A failure reply as the POST endpoints give it.</summary>
		public static JsonObject Fail(string message) => new JsonObject { ["success"] = false, ["message"] = message };

		static async Task Handle(HttpContext context, Func<Call, JsonNode> handler, bool token)
		{
			var text = await new StreamReader(context.Request.Body).ReadToEndAsync();
			var call = new Call
			{
				Body = string.IsNullOrWhiteSpace(text) ? new JsonObject() : JsonNode.Parse(text).AsObject(),
				Query = context.Request.Query
			};
			JsonNode reply;

			lock (ServerApp.Store.Lock)
			{
				ServerApp.Requested?.Invoke(context.Request.Path);
				// HttpClient sends a header added twice as "a, b"; the last value is the newest.
				var apiToken = string.Join(",", context.Request.Headers["api-token"].ToArray()).Split(',').Select(t => t.Trim()).LastOrDefault(t => t != "");
				call.User = ServerApp.Store.UserOf(apiToken, out bool ended);

				if (token && ended)
					reply = new JsonObject { ["success"] = false, ["error"] = "duplicate_session", ["message"] = "You have been logged out because your account was signed in on another device." };
				else if (token && call.User == null)
					reply = Fail("Please log in.");
				else
					reply = handler(call);
			}

			context.Response.ContentType = "application/json";
			await context.Response.WriteAsync(reply?.ToJsonString() ?? "null");
		}
	}
}
