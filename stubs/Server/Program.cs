// Console entry of the game server stand-in: dotnet Server.dll [port] (or the GAME_SERVER_PORT setting; default 8080).
using System;

namespace GameServerStandIn
{
    public static class Program
    {
        public static void Main(string[] args)
        {
            int port;
            if (!int.TryParse(args.Length > 0 ? args[0] : Environment.GetEnvironmentVariable("GAME_SERVER_PORT"), out port)) port = 8080;
            var server = new GameServer(port);
            server.Start();
            Console.WriteLine("Game server stand-in at " + server.ApiUrl + " (Enter stops it)");
            Console.ReadLine();
            server.Stop();
        }
    }
}
