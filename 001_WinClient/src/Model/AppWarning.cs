namespace WinClient.Model
{
    public class AppWarning : AppInformationBase
    {        
        public AppWarning(string id, string text, List<AppInformationButton> buttons, AppInformationManager.AppInformationDestructMode destructMode, bool undeletable) : base(id, text, buttons, destructMode, undeletable)
        {         
        }
    }
}
