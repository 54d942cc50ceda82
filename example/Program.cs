// The example host of README.md.
using System;
using System.Linq;
using Common.DeviceCallbacks;
using Common.Host;
using Common.Internal;
using Contract.AudioLib;
using Resolver;
using SimpleInjector;
using Windows.Audio;

// PrintingCallback takes the place of the host callback that default-device changes reach, as the
// tests check through their own callback.
Container container = new();
container.RegisterInstance<IAudioDeviceCallback>(new PrintingCallback());
new CAudioFallbackDeviceV2Package().RegisterServices(container);

for (string Line; (Line = Console.ReadLine()) != null;)
{
    // Each line is a verb followed by an optional device and fallback ID, e.g. "set n1 fb" gives
    // Device n1 and FallbackDeviceID fb. ElementAtOrDefault leaves missing words null.
    string[] Words = Line.Split(' ');
    FallbackAudioDeviceV2 Item = new() { Device = Words.ElementAtOrDefault(1), FallbackDeviceID = Words.ElementAtOrDefault(2) };
    // "notify service_start" sends the device word as the message, so a bare "notify" sends null.
    foreach (var Notifier in container.GetAllInstances<IPackageNotification>())
    {
        if (Words[0] == "notify") Console.WriteLine(Notifier.PackageNotify(Item.Device));
    }
    // added and removed pass only the device name. set, add and delete pass the whole item and
    // print the result.
    foreach (var Resolver in container.GetAllInstances<IDeviceFeatureResolver<FallbackAudioDeviceV2>>())
    {
        switch (Words[0])
        {
            case "added": Resolver.DeviceAdded(new() { Device = Item.Device }); break;
            case "removed": Resolver.DeviceRemoved(new() { Device = Item.Device }); break;
            case "set": Console.WriteLine(Resolver.Set(Item)); break;
            case "add": Console.WriteLine(Resolver.Add(ref Item)); break;
            case "delete": Console.WriteLine(Resolver.Delete(Item)); break;
        }
    }
    // Raises the event, which reaches only the handlers subscribed at that moment.
    if (Words[0] == "default") AudioEndpointNotification.RaiseDefaultDeviceChanged();
}

class PrintingCallback : IAudioDeviceCallback
{
    /// <summary>
    /// Prints each DevNode passed to it, one line per call.
    /// </summary>
    public void AudioEndpointsChanged(long DevNode)
    {
        Console.WriteLine("AudioEndpointsChanged " + DevNode);
    }
}
