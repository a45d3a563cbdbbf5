/*
 * An info-kind notice that only forwards its arguments to AppInformationBase;
 * AppInformationManager.Add creates it for AppInformationType.Info.
 */
namespace WinClient.Model
{
    public class AppInfo : AppInformationBase
    {        
        public AppInfo(string id, string text, List<AppInformationButton> buttons, AppInformationManager.AppInformationDestructMode destructMode, bool undeletable) : base(id, text, buttons, destructMode, undeletable)
        {           
        }
    }
}
