// Stand-in for the scoring web service and the payment service: serves ServerApp on 127.0.0.1 until stopped (port: first argument, else CYDEVEX_SERVER_PORT, else 5080).
using System;
using CYDEVEX.Server;
using Microsoft.Extensions.Hosting;

var port = args.Length > 0 ? args[0] : Environment.GetEnvironmentVariable("CYDEVEX_SERVER_PORT") ?? "5080";
var app = ServerApp.Start($"http://127.0.0.1:{port}");
Console.WriteLine($"Server stand-in on {ServerApp.Url}");
app.WaitForShutdown();
