// Stand-in for the game's server: the console program. Usage: Server [port] [--seed N] [--data path]
using System;
using System.IO;
using System.Threading;
using Server;

int port = 7700;
int seed = Environment.TickCount;
string path = Path.Combine(AppContext.BaseDirectory, "server-data.json");
for (int i = 0; i < args.Length; i++)
{
	if (args[i] == "--seed" && i + 1 < args.Length)
		seed = int.Parse(args[++i]);
	else if (args[i] == "--data" && i + 1 < args.Length)
		path = args[++i];
	else if (int.TryParse(args[i], out int p))
		port = p;
	else
	{
		Console.WriteLine("usage: Server [port] [--seed N] [--data path]");
		return 1;
	}
}

if (!File.Exists(path))
{
	Console.WriteLine("no data file " + path);
	return 1;
}
var server = new GameServer(ServerData.Load(path), seed);
Console.WriteLine($"game server stand-in on 127.0.0.1:{server.Start(port)} (seed {seed}, data {path})");
Console.WriteLine("commands: " + GameServer.Help + " | quit");
string line;
while ((line = Console.ReadLine()) != null && line.Trim() != "quit")
{
	string output = server.Command(line);
	if (output != "")
		Console.WriteLine(output);
}
// Without standard input (started in the background) the server keeps serving.
if (line == null)
	Thread.Sleep(Timeout.Infinite);
server.Stop();
return 0;
