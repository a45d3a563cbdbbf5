/*
 * Holds no data yet; the private constructor blocks direct construction, so callers obtain the
 * object held by Singleton<Favorites> through Instance.
 */
using QUAROZO.Domain.Services.Logging;
using QUAROZO.Utilities;
using System.Reflection;

namespace WinClient.Model
{
    public class Favorites
    {        
        private Favorites()
        {
        }

        public static Favorites Instance()
        {
            return Singleton<Favorites>.Instance;
        }

        static readonly LoggerService log = LoggerService.GetLogger(MethodBase.GetCurrentMethod().DeclaringType);
    }
}
