// Stand-in for the phone: see Phone.cs.

Console.OutputEncoding = System.Text.Encoding.UTF8;
var screen = Console.Out;
// What the app itself writes to the console is its log (logcat on a phone): standard error here.
Console.SetOut(Console.Error);
new Beldetro.Device.Phone(Console.In, screen).Run();
