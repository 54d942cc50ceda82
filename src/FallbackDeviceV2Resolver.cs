/*
 * Connects managed device detection to the native FallbackFeature. Added and removed devices are
 * wrapped in CDeviceInstM and passed on as native device pointers. The constructor registers a
 * native callback that forwards default-device changes to the injected IAudioDeviceCallback. Set
 * copies the fallback device ID into unmanaged memory for the native setter. Add and Delete always
 * return false.
 */
using System;
using System.Runtime.InteropServices;
using Common.DeviceDetection;
using Common.DeviceCallbacks;
using Common.Internal;
using Contract.AudioLib;
using RSy3_ManagedCommon;

namespace Resolver
{
    public class FallbackDeviceV2Resolver : IDeviceFeatureResolver<FallbackAudioDeviceV2>, IDisposable
    {
        private int m_Id;

        private IAudioDeviceCallback m_pIWsCb = null;

        public unsafe FallbackDeviceV2Resolver(IAudioDeviceCallback pIWsCb)
        {
            m_pIWsCb = pIWsCb;
            // Registration happens during construction, so native events can arrive as soon as the
            // container builds this resolver.
            FallbackFeature.Feature_RegisterCallback(DeviceChangeCallbackFn);
        }

        private unsafe void DeviceChangeCallbackFn(sDeviceInst* pDevInst, eFTCbEvent CbEvt, void* pData)
        {
            // Reading the field once means the null check and the call use the same reference.
            IAudioDeviceCallback LocalCbRef = m_pIWsCb;
            
            if (LocalCbRef != null && pDevInst != null)
            {
                // Every other event type is ignored.
                if (CbEvt == eFTCbEvent.eMMCbEvent_DEFAULT_DEVICE_CHANGED)
                {
                    LocalCbRef.AudioEndpointsChanged(pDevInst->DevNode);
                }
            }
        }

        public virtual unsafe void DeviceAdded(DeviceDetection_EventArgs args)
        {
            // The native call runs inside the using block, so the wrapper is still alive while its
            // pointer is used.
            using (CDeviceInstM device = new CDeviceInstM(args.Device))
            {
                FallbackFeature.Feature_AddDevice((sDeviceInst*)device.DeviceInst());
            }
        }

        public virtual unsafe void DeviceRemoved(DeviceDetection_EventArgs args)
        {            
            using (CDeviceInstM device = new CDeviceInstM(args.Device))
            {
                FallbackFeature.Feature_RemoveDevice((sDeviceInst*)device.DeviceInst());
            }
        }


        public virtual int Id
        {
            get
            {
                return m_Id;
            }

            set
            {
                m_Id = value;
            }
        }
        

        [return: MarshalAs(UnmanagedType.U1)]
        public virtual bool Add(ref FallbackAudioDeviceV2 rpItem)
        {
            return false;
        }
        
        [return: MarshalAs(UnmanagedType.U1)]
        public virtual bool Delete(FallbackAudioDeviceV2 pItem)
        {
            return false;
        }
        
        [return: MarshalAs(UnmanagedType.U1)]
        public virtual unsafe bool Set(FallbackAudioDeviceV2 pItem)
        {
            // This initial value is always overwritten before it is read.
            bool bRet = true;

            using (CDeviceInstM device = new CDeviceInstM(pItem.Device))
            {
                // The ID is copied as a null-terminated UTF-16 string; a null ID yields
                // IntPtr.Zero.
                IntPtr pFallbackDeviceId = Marshal.StringToHGlobalUni(pItem.FallbackDeviceID);

                // bRet holds the inverse of the native result. If the native call returns true,
                // bRet stays false and the method returns true. If it returns false, bRet becomes
                // true and the method returns false.
                bRet = false;

                if (!FallbackFeature.AudFBDeviceV2_SetFallbackDeviceId((sDeviceInst*)device.DeviceInst(), (char*)pFallbackDeviceId))
                {
                    bRet = true;
                }

                // The unmanaged copy is freed once the native call has returned.
                Marshal.FreeHGlobal(pFallbackDeviceId);
            }

            return !bRet;
        }
        

        protected virtual void Dispose([MarshalAs(UnmanagedType.U1)] bool disposing)
        {
        }

        public void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);
        }
    }
}
