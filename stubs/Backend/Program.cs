// Stand-in for the vendor's backend: see Server.cs. The argument is the port on 127.0.0.1.

Console.OutputEncoding = System.Text.Encoding.UTF8;
var port = args.Length > 0 ? int.Parse(args[0]) : 5080;
using var server = new Beldetro.Backend.Server(port, Console.Out);
Console.WriteLine($"Backend stand-in on http://127.0.0.1:{port}/");
server.Run();
