// The start: `dotnet run --project host [SCENE]` builds the first scene and runs the commands read from standard input.
using System;

namespace GameHostNS
{
	public static class Program
	{
		public static int Main(string[] args)
		{
			GameHost host = new GameHost(Console.Out);
			host.Start(args.Length > 0 ? args[0] : GameHost.DefaultScene);
			host.Run(Console.In);
			return 0;
		}
	}
}
