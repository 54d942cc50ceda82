/*
 * Registers this package as a singleton package notification and FallbackDeviceV2Resolver as the
 * singleton resolver for FallbackAudioDeviceV2 in the SimpleInjector container. Afterwards,
 * PackageNotify brings the native FallbackFeature up on "service_start" and down on
 * "service_stop".
 */
using System;
using System.Runtime.InteropServices;
using Common.DeviceCallbacks;
using Common.DeviceDetection;
using Common.Host;
using Common.Internal;
using Contract.AudioLib;
using SimpleInjector;
using SimpleInjector.Advanced;
using SimpleInjector.Packaging;
using RSy3_ManagedCommon;

namespace Resolver
{
    public class CAudioFallbackDeviceV2Package : IPackage, IPackageNotification, IDisposable
    {
        public virtual void RegisterServices(Container container)
        {
            // The container creates its own singleton here, so the notified instance need not be
            // the one running RegisterServices.
            container.AppendToCollection(typeof(IPackageNotification), Lifestyle.Singleton.CreateRegistration<CAudioFallbackDeviceV2Package>(container));
            container.AppendToCollection(typeof(IDeviceFeatureResolver<FallbackAudioDeviceV2>), Lifestyle.Singleton.CreateRegistration<FallbackDeviceV2Resolver>(container));
        }
    
        [return: MarshalAs(UnmanagedType.U1)]
        public virtual bool PackageNotify(string Msg)
        {
            if (Msg == null)
            {
                return false;
            }

            // Message matching is exact and case-sensitive.
            if (Msg.Equals("service_start"))
            {
                FallbackFeature.Feature_Init();
            }
            else if (Msg.Equals("service_stop"))
            {
                FallbackFeature.Feature_DeInit();
            }

            // Unrecognised messages are ignored but still report success; only a null message
            // returns false.
            return true;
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
