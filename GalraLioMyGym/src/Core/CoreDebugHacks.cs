/*
 * Static, mutable debug switches for assertions and in-app purchase receipt handling; only
 * assertRaisesException starts enabled.
 */
namespace GalraLio.MyGym.Core
{
    public static class CoreDebugHacks
    {
        public static bool assertRaisesException = true;
        public static bool iapDumpProductReceipt = false;
        public static bool iapConfirmReceiptValidation = false;
        public static bool iapDoOnlineValidationInEditor = false;
    }
}
