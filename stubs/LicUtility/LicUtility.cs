// Stand-in for the vendor's licence library LicUtility, which can't be had here: the licence
// server's client and the customer lookup always refuse, and no hardware key is attached.
// Only the members that ActivationKeyCode calls are present.
using System;

namespace LicUtility
{
    public class LicService
    {
        // Status codes of the licence server, in the order ActivationKeyCode's ParseErrorStatus lists them.
        public enum eStatus
        {
            NO_ERROR = 0,
            ACTIVATION_NOT_FOUND = 1,
            NO_ONLINE = 2,
            PARAMETERS_INCORRECT = 3,
            NO_AVAILABLE = 4,
            ERROR_CALC_LICENSE = 5,
            ERROR_SAVE_LICENSE = 6,
            ERROR_SAVE_FIELDS = 7,
            PRODUCT_AVAILABLE = 8,
            NO_TRANSFER = 9,
            IMPOSSIBLE_VERIFY = 10,
            IMPOSSIBLE_DEACTIVATE = 11,
            INVALID_LIC_CODE = 12,
            ALREADY_DEACTIVATED = 13,
            ALREADY_ACTIVATED = 14,
            INVALID_PARAMETER = 15,
            EXISTENT_DEMO = 16
        }
    }

    public class LicRemoteService
    {
        // The licence server is never reached: the command is refused as "not online".
        public int ExecuteCommand(string csCommand, string csParam, ref string csResult)
        {
            csResult = csCommand + "-" + (int)LicService.eStatus.NO_ONLINE;
            return (int)LicService.eStatus.NO_ONLINE;
        }
    }

    public class Cliente
    {
    }

    public class MapService
    {
        // The customer lookup on the licence server always refuses: no customer is found.
        public static Cliente GetClienteBySeriale(string csSeriale)
        {
            return null;
        }
    }

    public class AnlSentinelKey
    {
        // No hardware key is attached: callers read 0 as "present".
        public static int ExistKey()
        {
            return 1;
        }

        public static int GetKeyId(ref IntPtr pKeyId)
        {
            return 0;
        }

        public static bool RetrieveIdHrdKey(ref string csHrdKey, ref string csIdHrdKey)
        {
            return false;
        }

        public static bool IsHardwareKeyActive(string csSerial, string csCodeProduct, string csHrdKey)
        {
            return false;
        }
    }
}
