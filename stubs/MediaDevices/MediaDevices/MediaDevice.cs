// Stands in for MediaDevices.MediaDevice (an MTP device such as a tablet attached by USB): no
// device is attached to this machine, so the list of devices is always empty.
using System.Collections.Generic;
using System.Linq;

namespace MediaDevices
{
    public sealed class MediaDevice
    {
        private MediaDevice()
        {
        }

        /// <summary>
        /// The name the device shows to the user.
        /// </summary>
        public string FriendlyName { get; private set; }

        /// <summary>
        /// The attached MTP devices: none.
        /// </summary>
        public static IEnumerable<MediaDevice> GetDevices()
        {
            return Enumerable.Empty<MediaDevice>();
        }
    }
}
