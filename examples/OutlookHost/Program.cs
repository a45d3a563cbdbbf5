using System;
using System.Linq;
using FenviVex;
using Microsoft.Office.Interop.Outlook;

namespace OutlookHost
{
    /// <summary>
    /// Does Outlook's part for the add-in: makes a contact and a mail from it, loads the add-in,
    /// selects the contact (or with "select-mail" the mail), and runs each argument as a click on
    /// that ribbon control ("id") or as text typed into it ("id=text"). Prints what the add-in sends
    /// to the client and what its ribbon shows.
    /// </summary>
    public static class Program
    {
        public static int Main(string[] args)
        {
            var app = new Application();
            var contact = new ContactItem
            {
                FullName = "Erika Mustermann",
                Email1Address = "erika@example.org",
                IMAddress = "erika@example.org",
                BusinessTelephoneNumber = "+49 30 1234567",
                MobileTelephoneNumber = "+49 170 7654321"
            };
            app.Session.GetDefaultFolder(OlDefaultFolders.olFolderContacts).Items.Add(contact);
            var mail = new MailItem { SenderName = contact.FullName, SenderEmailAddress = contact.Email1Address };

            var addIn = new TfAddIn();
            using (var client = new ClientListener())
            {
                addIn.OnStartup(app);
                var ribbon = new RibbonHost(addIn.GetRibbonExtensibility(), "Microsoft.Outlook.Explorer");
                app.ActiveExplorer().AddToSelection(contact);
                foreach (var arg in args)
                {
                    Console.WriteLine("> " + arg);
                    var parts = arg.Split(new[] { '=' }, 2);
                    if (arg == "select-mail")
                    {
                        app.ActiveExplorer().ClearSelection();
                        app.ActiveExplorer().AddToSelection(mail);
                    }
                    else if (parts.Length == 2)
                        ribbon.Call(parts[0], "onChange", parts[1]);
                    else
                        ribbon.Call(arg, "onAction");

                    while (client.Messages.TryTake(out var message, 1000))
                        Console.WriteLine("to client: " + message);
                }
                foreach (var control in ribbon.Controls.Where(c => c.Attribute("getLabel") != null))
                {
                    var id = (string)control.Attribute("id");
                    var label = ribbon.Call(id, "getLabel") as string;
                    if (!string.IsNullOrWhiteSpace(label) && (ribbon.Call(id, "getVisible") as bool? ?? true))
                        Console.WriteLine("shows " + id + ": " + label);
                }
                addIn.OnShutdown();
            }
            return 0;
        }
    }
}
