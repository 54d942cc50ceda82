// Stand-in for Windows' audio endpoint notification.
using System;

namespace Windows.Audio;

public static class AudioEndpointNotification
{
    public static event Action DefaultDeviceChanged;

    public static void RaiseDefaultDeviceChanged()
    {
        DefaultDeviceChanged?.Invoke();
    }
}
