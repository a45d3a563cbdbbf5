/*
 * Holds application-wide data: a settable LogoTarget string, the ApplicationBase passed in at
 * construction, and a logger obtained for the AppData type.
 */
using QUAROZO.Domain.Services.Logging;
using System.Reflection;

namespace WinClient.Model
{
    public class AppData
    {
        readonly ApplicationBase _applicationBase;

        public string LogoTarget { get; set; }
        
        public AppData(ApplicationBase applicationBase)
        {            
            _applicationBase = applicationBase;
        }

        static readonly LoggerService log = LoggerService.GetLogger(MethodBase.GetCurrentMethod().DeclaringType);
    }
}
