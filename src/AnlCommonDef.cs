/*
 * Holds the registry key paths and value names that the licensing code shares, such as the serial,
 * the stored activation code and the cached hardware-key values.
 */
namespace ActivationKeyCode
{
    public class AnlCommonDef
    {
        public const string ANLIC_KEY = @"SOFTWARE\Melbelix Group\Serial\CurrentVersion";
        public const string KEY_CODE_SERIAL = "QSerial";
        public const string KEY_QMAIL = "QMail";
        public const string KEY_QOUT = "QOut";

        public const string REGISTRY_PATH_CUSTOMER_GUID = @"SOFTWARE\Melbelix Group\Serial\CurrentVersion\CustomerGUID";
        public const string KEY_CUSTOMER_GUID = "GUID";

        public const string KEY_PRODUCT_CODE_FOR_HRD_KEY = "CodeProductForHrdKey";

        public const string KEY_HRD_KEY = "HrdKey";
    }
}
