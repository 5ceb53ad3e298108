/*
 * Reports whether a device type is RFID_PRISMA_IRDA or RFID_PRISMA_UART; every other type gives
 * false.
 */
using com.draderio.lib.util;
using com.draderio.lib.types;

namespace com.draderio.lib.transport.util
{
    public class DeviceUtil
    {
        public static bool isRfPrisma(DeviceType type)
        {
            switch (type)
            {
                case DeviceType.RFID_PRISMA_IRDA:
                case DeviceType.RFID_PRISMA_UART:
                    return true;
            }

            return false;
        }
    }
}
