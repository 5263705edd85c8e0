// Stand-in for the game's server: devices, referrers' balances, events, flags and operator commands over TCP.
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Text.Json;
using System.Threading;
using Google.Protobuf;
using ZalmeNo.Internal.Proto.CubeGames;

namespace Server
{
	public class ReferrerData
	{
		public long Id;
		public string Currency = "";
		public string ValueFormat = "0.00";
	}

	public class JackpotData
	{
		public ulong Id;
		public string Name = "";
		public ulong Start;
	}

	public class ServerData
	{
		public double OtpLifeSeconds = 60;
		public string MinVersion = "1.0.0";
		public double BetSeconds = 5;
		public double WinSeconds = 3;
		public double Growth = 0.1;
		public double JackpotPercent = 1;
		public List<ReferrerData> Referrers = new();
		public List<JackpotData> Jackpots = new();

		public static ServerData Load(string path) =>
			JsonSerializer.Deserialize<ServerData>(File.ReadAllText(path), new JsonSerializerOptions { IncludeFields = true, PropertyNameCaseInsensitive = true });
	}

	class Device
	{
		public string Token, Pin, Code;
		public bool Approved;
		public long ExpiresAt, LastReferrer, PilotSeen = -1;
		public Connection Connection;
		public readonly Dictionary<long, long> Balances = new();
		public readonly List<PGameEvent> Events = new();
		public readonly List<PPilotEvent> PilotEvents = new();

		public void Add(long referrer, long amount)
		{
			Balances.TryGetValue(referrer, out long value);
			Balances[referrer] = value + amount;
		}

		public string Name => Token.Length > 8 ? Token[..8] : Token;
	}

	class Connection
	{
		public TcpClient Client;
		public bool Subscribed, Closed;
	}

	class CommandException : Exception
	{
		public CommandException(string message) : base(message)
		{
		}
	}

	public class GameServer
	{
		public const string Help = "approve <pin> | cash <referrer> <code> <amount> | move <code> <referrer> | jackpot <code> <index 1..> | bonus <code> <amount> | flag <name> on [message] | flag <name> off | minversion <x.y.z> | devices | help";
		static readonly string[] FlagKeys = { "maintenance", "block_device", "mobile_client_disable", "games_changed", "lang_changed", "update_available" };
		static readonly Dictionary<string, int> ArgCounts = new() { ["approve"] = 1, ["cash"] = 3, ["move"] = 2, ["jackpot"] = 2, ["bonus"] = 2, ["flag"] = 2, ["minversion"] = 1 };
		const long PilotWindowMs = 5000;

		readonly object sync = new();
		readonly ServerData data;
		readonly Random random;
		readonly Rounds rounds;
		readonly Stopwatch clock = Stopwatch.StartNew();
		readonly Dictionary<string, Device> devices = new();
		readonly Dictionary<string, string> flags = new();
		readonly List<Connection> connections = new();
		Version minVersion;
		TcpListener listener;

		public GameServer(ServerData data, int seed)
		{
			this.data = data;
			random = new Random(seed);
			rounds = new Rounds(data, random);
			minVersion = ParseVersion(data.MinVersion) ?? new Version(0, 0);
		}

		public int Start(int port)
		{
			listener = new TcpListener(IPAddress.Loopback, port);
			listener.Start();
			new Thread(Accept) { IsBackground = true }.Start();
			return ((IPEndPoint)listener.LocalEndpoint).Port;
		}

		public void Stop()
		{
			listener?.Stop();
			lock (sync)
				foreach (var c in connections.ToList())
					c.Client.Close();
		}

		void Accept()
		{
			try
			{
				while (true)
				{
					var c = new Connection { Client = listener.AcceptTcpClient() };
					lock (sync)
						connections.Add(c);
					new Thread(() => Serve(c)) { IsBackground = true }.Start();
				}
			}
			catch (Exception)
			{
			}
		}

		void Serve(Connection c)
		{
			try
			{
				c.Client.NoDelay = true;
				var stream = c.Client.GetStream();
				while (true)
					Handle(c, PClientRequest.Parser.ParseDelimitedFrom(stream)).WriteDelimitedTo(stream);
			}
			catch (Exception e) when (e is IOException or InvalidProtocolBufferException or ObjectDisposedException or SocketException)
			{
			}
			finally
			{
				lock (sync)
				{
					c.Closed = true;
					connections.Remove(c);
				}
				c.Client.Close();
			}
		}

		static Version ParseVersion(string s)
		{
			if (!Version.TryParse(s != null && !s.Contains('.') ? s + ".0" : s, out var v))
				return null;
			return v.Revision < 0 ? new Version(v.Major, v.Minor, Math.Max(0, v.Build)) : v;
		}

		ReferrerData Referrer(long id) => data.Referrers.FirstOrDefault(r => r.Id == id);

		long UnixNow => DateTimeOffset.UtcNow.ToUnixTimeMilliseconds();

		string Digits(int count, Func<string, bool> taken)
		{
			string s;
			do
				s = random.Next((int)Math.Pow(10, count)).ToString("D" + count);
			while (taken(s));
			return s;
		}

		static PClientResponse Error(PClientResponse r, string message)
		{
			r.Status = PStatus.Error;
			r.Message = message;
			return r;
		}

		PClientResponse Handle(Connection c, PClientRequest q)
		{
			var r = new PClientResponse { Id = q.Id };
			lock (sync)
			{
				long now = clock.ElapsedMilliseconds;
				rounds.Advance(now);
				if (string.IsNullOrEmpty(q.Token))
					return Error(r, "token required");
				if (!devices.TryGetValue(q.Token, out var d))
					devices[q.Token] = d = new Device { Token = q.Token, Pin = Digits(4, s => devices.Values.Any(x => !x.Approved && x.Pin == s)) };
				if (d.Connection != null && d.Connection != c && !d.Connection.Closed)
				{
					r.Result = PResult.DuplicateConnection;
					r.Message = "duplicate connection";
					return r;
				}
				d.Connection = c;
				foreach (var key in FlagKeys.Where(flags.ContainsKey))
					r.Flags.Add(new PClientFlag { Key = key, Value = flags[key] });

				if (!string.IsNullOrEmpty(q.Version) && !(ParseVersion(q.Version) >= minVersion))
					return Error(r, "client version is too old");
				long referrer = q.Referrer;
				if (referrer < 0 || referrer > 999_999_999_999)
					return Error(r, "The input value must not exceed 12 digits");
				if (referrer != 0 && Referrer(referrer) == null)
					return Error(r, "record not found");

				var info = new PDeviceInfo();
				if (!d.Approved)
					info.Pin = new PDevicePin { Pin = d.Pin };
				if (q.Otp != null)
				{
					if (q.Otp.Create || d.Code == null)
					{
						d.Code = Digits(5, s => devices.Values.Any(x => x.Code == s));
						d.ExpiresAt = UnixNow + (long)(data.OtpLifeSeconds * 1000);
					}
					info.Otp = new PMobileOTP { Token = d.Token, Code = d.Code, ExpiresAt = d.ExpiresAt };
				}
				if (info.Pin != null || info.Otp != null)
					r.Device = info;

				if (referrer != 0)
				{
					d.LastReferrer = referrer;
					d.Add(referrer, 0);
				}
				if (q.Connection?.Type == PRequestType.Subscribe)
					c.Subscribed = true;
				else if (q.Connection?.Type == PRequestType.UnsubscribeAll)
					c.Subscribed = false;
				if (c.Subscribed)
				{
					r.Events.Add(d.Events);
					d.Events.Clear();
				}
				if (q.Pilot != null)
				{
					d.PilotSeen = now;
					r.Pilot = rounds.Handle(d, q.Pilot, referrer);
					r.Pilot.Events.Add(d.PilotEvents);
					d.PilotEvents.Clear();
				}
				foreach (var (id, value) in d.Balances)
				{
					var rd = Referrer(id);
					r.Balances.Add(new PBalance { Place = 1, Referrer = (ulong)id, Value = value, ValueFormat = rd?.ValueFormat ?? "", Currency = rd?.Currency ?? "" });
				}
				return r;
			}
		}

		public string Command(string line)
		{
			var a = (line ?? "").Split((char[])null, StringSplitOptions.RemoveEmptyEntries);
			if (a.Length == 0)
				return "";
			lock (sync)
			{
				rounds.Advance(clock.ElapsedMilliseconds);
				try
				{
					if (ArgCounts.TryGetValue(a[0], out int count) && a.Length <= count)
						return "usage: " + string.Join(" | ", Help.Split(" | ").Where(u => u.Contains(a[0] + " ")));
					return Run(a);
				}
				catch (CommandException e)
				{
					return e.Message;
				}
			}
		}

		static long Long(string s) => long.TryParse(s, out long v) && v >= 0 ? v : throw new CommandException("not a number: " + s);

		static long Money(string s) => decimal.TryParse(s, NumberStyles.Number, CultureInfo.InvariantCulture, out decimal v)
			? (long)Math.Round(v * 100) : throw new CommandException("not an amount: " + s);

		static string Show(long hundredths) => (hundredths / 100m).ToString("0.00", CultureInfo.InvariantCulture);

		Device ByCode(string code) => devices.Values.FirstOrDefault(d => d.Code == code) ?? throw new CommandException("no device with code " + code);

		// Pilot events go only to a device that asked for the game in the last 5 seconds.
		string Queue(Device d, PPilotEvent e)
		{
			if (d.PilotSeen < 0 || clock.ElapsedMilliseconds - d.PilotSeen > PilotWindowMs)
				return "; not in the game, no pilot event";
			d.PilotEvents.Add(e);
			return "; pilot event queued";
		}

		string Pay(Device d, long amount, string what, PPilotEvent e)
		{
			if (d.LastReferrer == 0)
				return $"{d.Name} has no referrer to pay to";
			d.Add(d.LastReferrer, amount);
			return $"{what} {Show(amount)} paid to {d.Name} with referrer {d.LastReferrer}" + Queue(d, e);
		}

		string Run(string[] a)
		{
			switch (a[0])
			{
				case "approve":
				{
					var d = devices.Values.FirstOrDefault(x => !x.Approved && x.Pin == a[1]);
					if (d == null)
						return "no device waiting with pin " + a[1];
					d.Approved = true;
					return $"approved device {d.Name} (pin {d.Pin})";
				}
				case "cash":
				{
					long referrer = Long(a[1]);
					if (Referrer(referrer) == null)
						return "unknown referrer " + a[1];
					var d = ByCode(a[2]);
					long amount = Money(a[3]);
					d.Balances.TryGetValue(referrer, out long value);
					if (value + amount < 0)
						return $"not enough money: {d.Name} has {Show(value)} with referrer {referrer}";
					d.Add(referrer, amount);
					d.Events.Add(new PGameEvent { Balance = new PGameEventBalance { Place = 1, Referrer = (ulong)referrer, Amount = amount } });
					return $"cash {Show(amount)} for {d.Name} with referrer {referrer}, balance {Show(value + amount)}; balance event queued"
						+ Queue(d, new PPilotEvent { BalanceEvent = new PPilotEventBalance { Place = 1, Amount = amount } });
				}
				case "move":
				{
					var d = ByCode(a[1]);
					long referrer = Long(a[2]);
					d.Events.Add(new PGameEvent { ReferrerChanged = new PGameEventReferrerChanged { Referrer = (ulong)referrer } });
					return $"referrer change to {referrer} queued for {d.Name}";
				}
				case "jackpot":
				{
					var d = ByCode(a[1]);
					int i = (int)Long(a[2]) - 1;
					if (i < 0 || i >= data.Jackpots.Count)
						return $"no jackpot {a[2]} (1..{data.Jackpots.Count})";
					if (d.LastReferrer == 0)
						return $"{d.Name} has no referrer to pay to";
					var jackpot = rounds.Jackpot(i);
					long won = rounds.TakeJackpot(i);
					return Pay(d, won, "jackpot " + jackpot.JackpotName, new PPilotEvent { JackpotEvent = new PPilotEventJackpot { Place = 1, Jackpot = jackpot, Amount = won } });
				}
				case "bonus":
				{
					var d = ByCode(a[1]);
					long amount = Money(a[2]);
					if (amount <= 0)
						return "the bonus must be positive";
					return Pay(d, amount, "bonus", new PPilotEvent { FinalBonus = new PPilotEventFinalBonus { Place = 1, Amount = amount } });
				}
				case "flag":
				{
					if (!FlagKeys.Contains(a[1]))
						return $"unknown flag {a[1]} ({string.Join(", ", FlagKeys)})";
					if (a[2] == "off")
					{
						flags.Remove(a[1]);
						return $"flag {a[1]} off";
					}
					if (a[2] != "on")
						return "flag <name> on [message] | flag <name> off";
					flags[a[1]] = string.Join(" ", a.Skip(3));
					return $"flag {a[1]} on: \"{flags[a[1]]}\"";
				}
				case "minversion":
				{
					minVersion = ParseVersion(a[1]) ?? throw new CommandException("not a version: " + a[1]);
					return "minimum version " + minVersion;
				}
				case "devices":
					if (devices.Count == 0)
						return "no devices";
					return string.Join(Environment.NewLine, devices.Values.Select(d =>
						$"{d.Name} {(d.Approved ? "approved" : "pin " + d.Pin)} code {d.Code ?? "-"} balances "
						+ (d.Balances.Count == 0 ? "none" : string.Join(", ", d.Balances.Select(b => $"{b.Key}: {Show(b.Value)}")))));
				case "help":
					return "commands: " + Help;
				default:
					return $"unknown command {a[0]}; commands: {Help}";
			}
		}
	}
}
