// Stand-in for the host's assemblies and SimpleInjector.Packaging.
using Common.DeviceDetection;

namespace Common.Host
{
    public interface IPackageNotification
    {
        bool PackageNotify(string Msg);
    }
}

namespace Common.DeviceDetection
{
    public class DeviceDetection_EventArgs
    {
        public string Device;
    }
}

namespace Common.DeviceCallbacks
{
    public interface IAudioDeviceCallback
    {
        void AudioEndpointsChanged(long DevNode);
    }
}

namespace Common.Internal
{
    public interface IDeviceFeatureResolver<T>
    {
        int Id { get; set; }
        bool Add(ref T rpItem);
        bool Delete(T pItem);
        bool Set(T pItem);
        void DeviceAdded(DeviceDetection_EventArgs args);
        void DeviceRemoved(DeviceDetection_EventArgs args);
    }
}

namespace Contract.AudioLib
{
    public class FallbackAudioDeviceV2
    {
        public string Device;
        public string FallbackDeviceID;
    }
}

namespace SimpleInjector.Packaging
{
    public interface IPackage
    {
        void RegisterServices(Container container);
    }
}
