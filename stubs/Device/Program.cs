// The stand-in controller (stubs/Device): console host. Reads device.json (or the path given as the
// first argument), listens on loopback and answers until Ctrl+C; "override" on standard input is a
// manual steering override.
using DeviceStandIn;

using var controller = Controller.FromFile(args.Length > 0 ? args[0] : null);
controller.Log = Console.WriteLine;
controller.Start();
Console.WriteLine($"{controller.HardwareModel} {controller.SerialNumber}, firmware {controller.FirmwareVersion}");
Console.WriteLine($"UART daemon on 127.0.0.1:{controller.UartPort}");
foreach (var (uuid, port) in controller.RfcommPorts) Console.WriteLine($"RFCOMM {uuid} on 127.0.0.1:{port}");
// A line "override" on standard input: the driver turns the wheel during auto-calibration.
new Thread(() => { for (string? line; (line = Console.ReadLine()) != null;) if (line.Trim() == "override") controller.OverrideSteering(); }) { IsBackground = true }.Start();
var stop = new ManualResetEventSlim();
Console.CancelKeyPress += (_, e) => { e.Cancel = true; stop.Set(); };
stop.Wait();
