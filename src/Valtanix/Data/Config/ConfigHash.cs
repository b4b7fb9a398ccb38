/*
 * Holds a fixed hash string as a compile-time constant.
 */
namespace Valtanix.Data.Config
{
    public static class ConfigHash
    {
        public const string HashValue = "7eff77a6ae06a58adbad5c605088e75f";
    }
}
