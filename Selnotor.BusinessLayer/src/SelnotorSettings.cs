/*
 * Holds two static, writable string settings; the second starts empty.
 */
using Selnotor.DataModels.Models;

namespace Selnotor.BusinessLayer
{
    public static class SelnotorSettings
    {
        public static string BACKEND_SERVICE = "BS";

        public static string WEB_BACKEND_ROOT = "";
    }
}
