// Stand-in for the REST service (NagMessageService.svc) and the tweet search, which can't be had here: a small
// server on 127.0.0.1 (port: the setting SERVER_PORT, 5080 when unset) that answers from data.json by the
// request's values. The clients reach it through http_proxy, so the URLs in the code stay as they are.
using System;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Text.Json;
using Microsoft.AspNetCore.Builder;
using Microsoft.AspNetCore.Hosting;
using Microsoft.AspNetCore.Http;
using Microsoft.Extensions.Logging;

public static class Server
{
	record Message(string AppId, DateTime Posted, string Text, string Url);
	record App(string Id, string Name, string Description, string Url, bool Published);
	record Tweet(DateTime Posted, string Text);
	record Data(Message[] Messages, App[] Apps, Tweet[] Tweets);

	public static void Main()
	{
		var port = Environment.GetEnvironmentVariable("SERVER_PORT") ?? "5080";
		Console.WriteLine("Serving on http://127.0.0.1:" + port + "; point http_proxy there.");
		Build("http://127.0.0.1:" + port).Run();
	}

	public static WebApplication Build(string url)
	{
		var builder = WebApplication.CreateBuilder();
		builder.Logging.SetMinimumLevel(LogLevel.Warning);
		builder.WebHost.UseUrls(url);
		var app = builder.Build();
		var data = JsonSerializer.Deserialize<Data>(File.ReadAllText(Path.Combine(AppContext.BaseDirectory, "data.json")));
		var exactNames = new JsonSerializerOptions();
		const string service = "/MyApnServiceREST/NagMessageService.svc";

		// The newest message for the app posted on or after the date; none: empty fields.
		app.MapGet(service + "/GetNagMessage/{appId}/{date}", (string appId, string date) =>
		{
			var since = DateTime.Parse(date, CultureInfo.InvariantCulture);
			var message = data.Messages.Where(m => m.AppId == appId && m.Posted >= since).OrderByDescending(m => m.Posted).FirstOrDefault();
			return Results.Json(new { Message = message?.Text ?? "", Url = message?.Url ?? "" }, exactNames);
		});

		// The other apps; unpublished ones only when asked.
		app.MapGet(service + "/GetMoreApps/{appId}/{showNotPublished}", (string appId, bool showNotPublished) =>
			Results.Json(data.Apps.Where(a => a.Id != appId && (a.Published || showNotPublished))
				.Select(a => new { a.Name, a.Description, a.Url }), exactNames));

		// The tweets whose text holds q, newest first, at most rpp.
		app.MapGet("/search.json", (string q, int rpp) =>
			Results.Json(new { results = data.Tweets.Where(t => t.Text.Contains(q, StringComparison.OrdinalIgnoreCase))
				.OrderByDescending(t => t.Posted).Take(rpp).Select(t => new { text = t.Text }) }, exactNames));
		return app;
	}
}
