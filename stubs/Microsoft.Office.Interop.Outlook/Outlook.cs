// Stand-in for Outlook's interop assembly (Microsoft.Office.Interop.Outlook): the application with
// its explorer (selection), inspector, default folders and the contact and mail items a host puts in
// them. Items.Find evaluates "[Property]='value' OR ..." filters against the items' properties.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text.RegularExpressions;

namespace Microsoft.Office.Interop.Outlook
{
    public enum OlDefaultFolders
    {
        olFolderContacts = 10
    }

    public delegate void ExplorerEvents_10_SelectionChangeEventHandler();

    public class Application
    {
        private readonly Explorer _explorer = new Explorer();
        private readonly Inspector _inspector = new Inspector();

        public NameSpace Session { get; } = new NameSpace();

        public Explorer ActiveExplorer()
        {
            return _explorer;
        }

        public Inspector ActiveInspector()
        {
            return _inspector;
        }
    }

    public class NameSpace
    {
        private readonly Dictionary<OlDefaultFolders, MAPIFolder> _folders = new Dictionary<OlDefaultFolders, MAPIFolder>();

        public MAPIFolder GetDefaultFolder(OlDefaultFolders folderType)
        {
            if (!_folders.TryGetValue(folderType, out var folder))
            {
                _folders[folderType] = folder = new MAPIFolder { Name = folderType.ToString() };
            }
            return folder;
        }
    }

    public class MAPIFolder
    {
        public string Name { get; set; }
        public Items Items { get; } = new Items();
        public List<MAPIFolder> Folders { get; } = new List<MAPIFolder>();
    }

    public class Items : List<object>
    {
        /// <summary>
        /// Returns the first item for which one of the OR-joined "[Property]='value'" terms holds
        /// (compared without regard to case), or null.
        /// </summary>
        public object Find(string Filter)
        {
            var terms = Regex.Split(Filter, @"\s+OR\s+", RegexOptions.IgnoreCase)
                .Select(t => Regex.Match(t.Trim(), @"^\[(\w+)\]\s*=\s*'(.*)'$"))
                .Where(m => m.Success).ToList();
            return this.FirstOrDefault(item => terms.Any(m =>
                string.Equals(item.GetType().GetProperty(m.Groups[1].Value)?.GetValue(item) as string,
                    m.Groups[2].Value, StringComparison.OrdinalIgnoreCase)));
        }
    }

    public class Explorer
    {
        public Selection Selection { get; } = new Selection();

        public event ExplorerEvents_10_SelectionChangeEventHandler SelectionChange;

        public void AddToSelection(object Item)
        {
            Selection.Items.Add(Item);
            SelectionChange?.Invoke();
        }

        public void ClearSelection()
        {
            Selection.Items.Clear();
            SelectionChange?.Invoke();
        }
    }

    public class Selection
    {
        internal readonly List<object> Items = new List<object>();

        public int Count => Items.Count;

        /// <summary>One-based, as in Outlook.</summary>
        public object this[int Index] => Items[Index - 1];
    }

    public class Inspector
    {
        public object CurrentItem { get; set; }
    }

    public class ContactItem
    {
        public string FullName { get; set; }
        public string IMAddress { get; set; }
        public string Email1Address { get; set; }
        public string Email2Address { get; set; }
        public string Email3Address { get; set; }
        public string BusinessTelephoneNumber { get; set; }
        public string Business2TelephoneNumber { get; set; }
        public string MobileTelephoneNumber { get; set; }
        public string HomeTelephoneNumber { get; set; }
        public string OtherTelephoneNumber { get; set; }
    }

    public class MailItem
    {
        public string SenderName { get; set; }
        public string SenderEmailAddress { get; set; }
    }
}
