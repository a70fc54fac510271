// Stand-in for the servers that the program calls (common server, PLM web API, reference-data API).
using StandInServer;

await StandInHost.Build(args).RunAsync();
