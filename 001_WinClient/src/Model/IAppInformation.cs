/*
 * Contract for an entry managed with AppInformationManager: an id, its text, and a creation time,
 * a no-delete flag and a destruct mode that bear on removal.
 */
using System;

namespace WinClient.Model
{
    public interface IAppInformation
    {
        public string Id
        {
            get; set;
        }

        public string Text
        {
            get; set;
        }

        bool Undeletable
        {
            get; set;
        }

        DateTime CreationTime
        {
            get; set;
        }

        public AppInformationManager.AppInformationDestructMode DestructMode
        {
            get; set;
        }
    }
}
