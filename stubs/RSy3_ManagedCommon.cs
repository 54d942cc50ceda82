// Stand-in for RSy3_ManagedCommon; CDeviceInstM numbers IDs for Windows' device tree.
using System;
using System.Collections.Concurrent;
using System.Runtime.InteropServices;
using System.Threading;

namespace RSy3_ManagedCommon;

public struct sDeviceInst
{
    public uint DevNode;
}

public enum eFTCbEvent
{
    eMMCbEvent_DEFAULT_DEVICE_CHANGED
}

public class CDeviceInstM : IDisposable
{
    private static readonly ConcurrentDictionary<string, int> s_Nodes = new();
    private static int s_LastNode;
    private IntPtr m_pInst = Marshal.AllocHGlobal(sizeof(uint));

    public CDeviceInstM(string Device)
    {
        Marshal.WriteInt32(m_pInst, s_Nodes.GetOrAdd(Device, d => Interlocked.Increment(ref s_LastNode)));
    }

    public IntPtr DeviceInst()
    {
        return m_pInst;
    }

    public void Dispose()
    {
        Marshal.FreeHGlobal(m_pInst);
    }
}
