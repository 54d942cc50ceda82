/*
 * Tests the fallback package through the container as a host would use it, with the test class
 * itself registered as the IAudioDeviceCallback. Each test builds a fresh container, registers the
 * package and sends service_stop first, so the static feature state starts empty regardless of
 * what ran before. The facts check that one shared instance is registered for each service and
 * that only the exact lowercase start message starts tracking. They also check what Set needs,
 * that Add and Delete fail, and that a default-device change reaches the callback once per tracked
 * device.
 */
using System.Linq;
using System.Runtime.InteropServices;
using Common.DeviceCallbacks;
using Common.Host;
using Common.Internal;
using Contract.AudioLib;
using Resolver;
using RSy3_ManagedCommon;
using SimpleInjector;
using Windows.Audio;
using Xunit;

// FallbackFeature is static: one class keeps these tests from running in parallel.
public class PackageTests : IAudioDeviceCallback
{
    private readonly Container m_Container = new();
    private string m_Changed = "";

    public PackageTests()
    {
        m_Container.RegisterInstance<IAudioDeviceCallback>(this);
        new CAudioFallbackDeviceV2Package().RegisterServices(m_Container);
        Notify("service_stop");
    }

    private IPackageNotification Notifier => m_Container.GetAllInstances<IPackageNotification>().Single();

    private bool Notify(string Msg) => Notifier.PackageNotify(Msg);

    private IDeviceFeatureResolver<FallbackAudioDeviceV2> Resolver => m_Container.GetAllInstances<IDeviceFeatureResolver<FallbackAudioDeviceV2>>().Single();

    /// <summary>
    /// Appends a trailing space so the order and number of calls show in one string, e.g. nodes 1
    /// then 2 give "1 2 ".
    /// </summary>
    public void AudioEndpointsChanged(long DevNode) => m_Changed += DevNode + " ";

    private void Added(string Device) => Resolver.DeviceAdded(new() { Device = Device });

    private void Removed(string Device) => Resolver.DeviceRemoved(new() { Device = Device });

    private bool Set(string Device, string Id = "fallback") => Resolver.Set(new() { Device = Device, FallbackDeviceID = Id });

    [Fact]
    public void RegistersOneSharedInstanceOfEach()
    {
        Assert.Same(Notifier, Notifier);
        Assert.Same(Resolver, Resolver);
    }

    [Fact]
    public void OnlyExactStartAndStopAct()
    {
        // The wrongly cased start message is still answered true but starts nothing, so the
        // following Set on n1 fails.
        Assert.False(Notify(null));
        Assert.True(Notify("Service_Start"));
        Added("n1");
        Assert.False(Set("n1"));
        Assert.True(Notify("service_start"));
        Added("n1");
        Assert.True(Set("n1"));
        Assert.True(Notify("service_stop"));
        Assert.False(Set("n1"));
    }

    [Fact]
    public void SetNeedsATrackedDeviceAndAnId()
    {
        Notify("service_start");
        Added("s1");
        Assert.True(Set("s1"));
        // A null ID fails even for a tracked device. s2 was never added, and s1 fails again once
        // removed.
        Assert.False(Set("s1", null));
        Assert.False(Set("s2"));
        Removed("s1");
        Assert.False(Set("s1"));
    }

    [Fact]
    public void AddAndDeleteAreNotSupported()
    {
        FallbackAudioDeviceV2 Item = new();
        // Both fail on an empty item without any start.
        Assert.False(Resolver.Add(ref Item));
        Assert.False(Resolver.Delete(Item));
    }

    [Fact]
    public void DefaultDeviceChangeReachesTheHostForEachTrackedDevice()
    {
        Notify("service_start");
        Added("c1");
        Added("c2");
        // The first raise reports c1 and c2, the second only c2, and the third nothing once
        // stopped. The expected text is therefore c1's node followed by c2's node twice.
        AudioEndpointNotification.RaiseDefaultDeviceChanged();
        Removed("c1");
        AudioEndpointNotification.RaiseDefaultDeviceChanged();
        Notify("service_stop");
        AudioEndpointNotification.RaiseDefaultDeviceChanged();
        using CDeviceInstM C1 = new("c1"), C2 = new("c2");
        string Node2 = Marshal.ReadInt32(C2.DeviceInst()) + " ";
        Assert.Equal(Marshal.ReadInt32(C1.DeviceInst()) + " " + Node2 + Node2, m_Changed);
    }
}
