/*
 * Keeps a static registry of tracked device nodes and their fallback IDs, which exists only
 * between Feature_Init and Feature_DeInit. Feature_AddDevice and Feature_RemoveDevice change the
 * set of nodes. AudFBDeviceV2_SetFallbackDeviceId stores an ID only for a node already in the set.
 * Each default-device change is passed to the registered callback once for every tracked node.
 * While stopped the dictionary is null, so adds and removes do nothing and sets return false.
 */
using System.Collections.Generic;
using RSy3_ManagedCommon;
using Windows.Audio;

namespace Resolver;

public unsafe delegate void DeviceChangeCallback(sDeviceInst* pDevInst, eFTCbEvent CbEvt, void* pData);

public static unsafe class FallbackFeature
{
    // Fallback IDs by tracked DevNode; null while stopped.
    private static Dictionary<uint, string> s_Devices;

    private static DeviceChangeCallback s_Callback;

    public static void Feature_Init()
    {
        // A second Init keeps the devices already tracked and does not subscribe again, which
        // would deliver each change twice.
        if (s_Devices == null)
        {
            s_Devices = new();
            AudioEndpointNotification.DefaultDeviceChanged += DefaultDeviceChanged;
        }
    }

    public static void Feature_DeInit()
    {
        // Unsubscribing before nulling the dictionary keeps the handler from enumerating a null
        // dictionary.
        AudioEndpointNotification.DefaultDeviceChanged -= DefaultDeviceChanged;
        s_Devices = null;
    }

    public static void Feature_RegisterCallback(DeviceChangeCallback Callback)
    {
        s_Callback = Callback;
    }

    private static void DefaultDeviceChanged()
    {
        foreach (uint DevNode in s_Devices.Keys)
        {
            // A fresh stack struct per node, whose address is valid only for the duration of the
            // callback.
            sDeviceInst DevInst = new() { DevNode = DevNode };
            s_Callback?.Invoke(&DevInst, eFTCbEvent.eMMCbEvent_DEFAULT_DEVICE_CHANGED, null);
        }
    }

    // The pointer is freed after the call, so only its DevNode is kept.
    public static void Feature_AddDevice(sDeviceInst* pDevInst)
    {
        // TryAdd keeps an already stored ID when the same node is added twice.
        s_Devices?.TryAdd(pDevInst->DevNode, null);
    }

    public static void Feature_RemoveDevice(sDeviceInst* pDevInst)
    {
        s_Devices?.Remove(pDevInst->DevNode);
    }

    public static bool AudFBDeviceV2_SetFallbackDeviceId(sDeviceInst* pDevInst, char* FallbackDeviceId)
    {
        // The "!= true" test covers both a null dictionary (stopped) and an untracked node. The ID
        // is then copied into a managed string up to its terminating null.
        if (FallbackDeviceId == null || s_Devices?.ContainsKey(pDevInst->DevNode) != true)
        {
            return false;
        }

        s_Devices[pDevInst->DevNode] = new string(FallbackDeviceId);
        return true;
    }
}
