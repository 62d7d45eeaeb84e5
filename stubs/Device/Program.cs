// Stand-in for the phone: see Phone.cs.

Console.OutputEncoding = System.Text.Encoding.UTF8;
new Beldetro.Device.Phone(Console.In, Console.Out).Run();
