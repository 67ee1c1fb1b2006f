// Stand-in for the game's backend server: the Tortadex web API (getProject, the online services that
// PriroNix.Online.OnlineManager calls, the cloud save object store) and the time check (every answer
// carries a Date header; GET "/" answers too). It keeps in memory what it is sent and answers from it,
// in the JSON shapes of the models in 002_PriroNix/src/PriroNix/Online. Routes: Server.cs.
//
//   dotnet run --project stubs/Backend -- --port 5080 [--affected-area]
//
// --affected-area: getProject answers that this machine's requests come from the GDPR affected area.
// It prints "Listening on http://127.0.0.1:PORT/" once it listens, and runs until it is stopped.
using System;
using System.Threading;

namespace Backend
{
	public static class Program
	{
		public static int Main(string[] args)
		{
			int port = 5080;
			bool affectedArea = false;
			for (int i = 0; i < args.Length; i++)
			{
				if (args[i] == "--port" && i + 1 < args.Length)
				{
					port = int.Parse(args[++i]);
				}
				else if (args[i].StartsWith("--port="))
				{
					port = int.Parse(args[i].Substring("--port=".Length));
				}
				else if (args[i] == "--affected-area")
				{
					affectedArea = true;
				}
			}

			Server server = new Server(port, affectedArea);
			server.Start();
			Console.WriteLine("Listening on " + server.Url);
			Console.Out.Flush();
			Thread.Sleep(Timeout.Infinite);
			return 0;
		}
	}
}
