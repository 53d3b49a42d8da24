// Stand-in for the phone: a console program that starts the app in the host and reads the user's commands from standard input.
using System;

namespace StandIn.Host
{
	public static class Program
	{
		public static int Main(string[] args)
		{
			using (var host = HostApp.Start(args.Length > 0 ? args[0] : null))
			{
				Console.WriteLine(host.Text);
				string line;
				while ((line = Console.ReadLine()) != null)
				{
					if (line.Trim() == "quit") break;
					if (line.Trim().Length == 0) continue;
					Console.WriteLine(host.Run(line));
				}
			}
			return 0;
		}
	}
}
