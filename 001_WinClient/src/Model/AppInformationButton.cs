/*
 * Plain data for one notice button: id, label, owning notice, user data.
 */
namespace WinClient.Model
{
    public class AppInformationButton
    {
        public string Id { get; set; }

        public string Text { get; set; }

        public IAppInformation AppInformation  { get; set; }

        public object UserData { get; set; }
    }
}
