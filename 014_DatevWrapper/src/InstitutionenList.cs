/*
 * Loads institution entries into an in-memory list sorted by name. Init reads every TELEFONIE
 * record of the institution contract through the shared Proxy. It turns each record with a
 * non-empty ID into a CtiListItem named after its Name child. Each item then reads its telephone
 * entries from the Kommunikationen child. Numbers are kept as stored, without E.164 formatting.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Xml.Linq;
using Datev.Sdd.Data.ClientInterfaces;
using Datev.Sdd.Data.ClientPlugIn;


namespace DatevWrapper
{
    public class InstitutionenList : List<CtiListItem>
    {

        const string contractIdentifierInst = "Datev.Inst.Contract.1.0";
        const string dataEnvironment = "Datev.DataEnvironment.Default";
        const string elementNameInstTelefonie = "TELEFONIE";


        /// <summary>
        /// Only appends, so calling it twice duplicates every entry.
        /// </summary>
        internal void Init()
        {
            IRequestHelper requestHelper = Proxy.Instance.RequestHelper;
            IRequestHandler requestHandler = Proxy.Instance.RequestHandler;

            // An empty filter expression requests all records without restriction.
            Request request = requestHelper.CreateDataObjectCollectionAccessReadRequest(elementNameInstTelefonie, contractIdentifierInst, dataEnvironment, string.Empty);

            using (Response response = requestHandler.Execute(request))
            {
                if (response == null)
                {
                    // The using statement tolerates null, so this check is what reports a missing
                    // response.
                    throw new ArgumentNullException("response");
                }

                // Check if the data from UI manager contains any data
                if (response.HasData)
                {
                    XElement inst = XElement.Load(response.CreateReader());
                    if (inst == null) { throw new Exception("XElement inst ist NULL"); }

                    XNamespace nameSpace = inst.Name.Namespace;

                    // Records with a missing or empty ID attribute are skipped; all others are
                    // kept.
                    foreach (XElement el in inst.Descendants(nameSpace + elementNameInstTelefonie).Where(el => !string.IsNullOrEmpty((string)el.Attribute("ID"))))
                    {
                        // Name comes from the direct Name child and is null when it is absent.
                        CtiListItem listItem = new CtiListItem((string)el.Attribute("ID"), (string)el.Element(nameSpace + "Name"));
                        if (listItem == null) { throw new OutOfMemoryException("Beim Anlegen eines InstitutionenListItem."); }

                        // Kommunikationen mit Telefonnummern
                        XElement komm = el.Element(nameSpace + "Kommunikationen");
                        if (komm != null)
                        {
                            listItem.ReadKommunikationen(komm);
                        }
                        this.Add(listItem);
                    }
                }
                else
                {
                    Console.WriteLine("Response has no data");
                }
            }

            // Sorts by Name, also when the response had no data.
            this.Sort();
        }
    }
}
