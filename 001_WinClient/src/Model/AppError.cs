/*
 * An error-kind notice that adds nothing to AppInformationBase; AppInformationManager.Add creates
 * it for AppInformationType.Error.
 */
namespace WinClient.Model
{
    public class AppError : AppInformationBase
    {
        public AppError(string id, string text, List<AppInformationButton> buttons, AppInformationManager.AppInformationDestructMode destructMode, bool undeletable) : base(id, text, buttons, destructMode, undeletable)
        {
        }
    }
}
