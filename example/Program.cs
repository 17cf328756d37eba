// Starts the game and reads the host's commands, one a line: tap NAME, wait SECONDS, show, quit.
using System;
using System.Globalization;
using StandIn;

Host.realTime = true;
Scenes.Start();
Console.WriteLine(Host.Dump());
string line;
while((line = Console.ReadLine()) != null)
{
	var parts = line.Trim().Split(' ', 2);
	switch(parts[0])
	{
		case "tap":
			Console.WriteLine(Host.Tap(parts[1]) ? "tapped " + parts[1] : "no active object " + parts[1]);
			break;
		case "wait":
			Host.Run(float.Parse(parts[1], CultureInfo.InvariantCulture));
			break;
		case "show":
			Console.WriteLine(Host.Dump());
			break;
		case "quit":
			Host.Quit();
			return;
	}
}
Host.Quit();
