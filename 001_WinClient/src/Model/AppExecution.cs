/*
 * An execution-kind notice with no members of its own; AppInformationManager.Add builds it when
 * the type is Execution.
 */
namespace WinClient.Model
{
    public class AppExecution : AppInformationBase
    {
        public AppExecution(string id, string text, List<AppInformationButton> buttons, AppInformationManager.AppInformationDestructMode destructMode, bool undeletable) : base(id, text, buttons, destructMode, undeletable)
        {
        }
    }
}
