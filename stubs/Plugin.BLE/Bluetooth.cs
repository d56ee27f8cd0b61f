// Stand-in for Plugin.BLE (the phone's Bluetooth LE radio), written from BluetoothViewModel's calls:
// a scan reports the devices the stand-in phone is told are in range (CrossBluetoothLE.PutInRange),
// raising DeviceDiscovered on the UI thread, and completes at ScanTimeout. No connecting.
using System;
using System.Collections.Generic;
using System.Runtime.CompilerServices;
using System.Threading.Tasks;
using Plugin.BLE.Abstractions;
using Plugin.BLE.Abstractions.Contracts;

[assembly: InternalsVisibleTo("Device")]

namespace Plugin.BLE.Abstractions.Contracts
{
    public interface IBluetoothLE
    {
        bool IsOn { get; }
        IAdapter Adapter { get; }
    }

    public interface IAdapter
    {
        int ScanTimeout { get; set; }
        bool IsScanning { get; }
        IReadOnlyList<IDevice> DiscoveredDevices { get; }
        event EventHandler<DeviceEventArgs> DeviceDiscovered;
        Task StartScanningForDevicesAsync();
    }

    public interface IDevice
    {
        Guid Id { get; }
        string Name { get; }
        int Rssi { get; }
    }
}

namespace Plugin.BLE.Abstractions
{
    public class DeviceEventArgs : EventArgs
    {
        public DeviceEventArgs(IDevice device) => Device = device;
        public IDevice Device { get; }
    }
}

namespace Plugin.BLE
{
    public static class CrossBluetoothLE
    {
        static readonly Radio radio = new Radio();

        public static IBluetoothLE Current => radio;

        // Phone side: the radio switch, and a device coming into range (again: its new signal strength).
        internal static bool RadioOn = true;
        internal static void PutInRange(string name, int rssi) => radio.Scanner.PutInRange(name, rssi);

        class Radio : IBluetoothLE
        {
            internal readonly Scanner Scanner = new Scanner();
            public bool IsOn => RadioOn;
            public IAdapter Adapter => Scanner;
        }

        class InRangeDevice : IDevice
        {
            public Guid Id { get; } = Guid.NewGuid();
            public string Name { get; set; }
            public int Rssi { get; set; }
        }

        class Scanner : IAdapter
        {
            readonly List<InRangeDevice> inRange = new List<InRangeDevice>();
            readonly List<IDevice> discovered = new List<IDevice>();
            TaskCompletionSource<bool> scan;

            public int ScanTimeout { get; set; } = 10000;
            public bool IsScanning => scan != null;
            public IReadOnlyList<IDevice> DiscoveredDevices => discovered;
            public event EventHandler<DeviceEventArgs> DeviceDiscovered;

            /// <summary>
            /// The scan does not check RadioOn, so devices in range are reported even while IsOn is
            /// false. A real adapter with the radio off finds nothing.
            /// </summary>
            public Task StartScanningForDevicesAsync()
            {
                if (scan != null)
                    return scan.Task;
                var running = scan = new TaskCompletionSource<bool>();
                discovered.Clear();
                lock (inRange)
                    inRange.ForEach(Report);
                Xamarin.Forms.Device.StartTimer(TimeSpan.FromMilliseconds(ScanTimeout), () =>
                {
                    scan = null;
                    running.SetResult(true);
                    return false;
                });
                return running.Task;
            }

            internal void PutInRange(string name, int rssi)
            {
                InRangeDevice device;
                lock (inRange)
                {
                    device = inRange.Find(d => d.Name == name);
                    if (device == null)
                        inRange.Add(device = new InRangeDevice { Name = name });
                    device.Rssi = rssi;
                }
                if (IsScanning)
                    Report(device);
            }

            // Each device is discovered once per scan.
            void Report(InRangeDevice device) => Xamarin.Forms.Device.BeginInvokeOnMainThread(() =>
            {
                if (scan == null || discovered.Contains(device))
                    return;
                discovered.Add(device);
                DeviceDiscovered?.Invoke(this, new DeviceEventArgs(device));
            });
        }
    }
}
