/*
 * Loads contact entries from the Datev.Sdd data service into an in-memory list sorted by name,
 * each entry carrying its telephone numbers. AdressatenList.Init builds a collection read request
 * for KontaktDetail elements. With the OnlyActiveAdressaten filter, entries whose Status is "0"
 * are left out. It runs the request through the handler it is given. Each returned element that
 * has a non-empty ID and a Kontakt child becomes a CtiListItem, which then collects its telephone
 * entries from Kontakt/Kommunikationen. After loading, the list is sorted through
 * CtiListItem.CompareTo.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Xml.Linq;
using Datev.Sdd.Data.ClientInterfaces;
using Datev.Sdd.Data.ClientPlugIn;
using DatevWrapper.IPC;


namespace DatevWrapper
{
    /// <summary>
    /// Pairs a record ID and display name with its telephone entries; ordering compares Name alone
    /// with a culture-sensitive string comparison.
    /// </summary>
    public class CtiListItem : IComparable<CtiListItem>
	{
        private string name;
        /// <summary>
        /// Holds the ID attribute of the source element, as passed to the constructor.
        /// </summary>
        internal string Id;
        public string Name
        {
            get { return name; }
            set { name = value; }
        }

        /// <summary>
        /// Filled by ReadKommunikationen, which only appends, so reading the same element twice
        /// duplicates the entries.
        /// </summary>
        public List<Kommunikation> kommunikationen = new List<Kommunikation>();

        public CtiListItem(string _Id, string _Name)
        {
            Id = _Id;
            Name = _Name;
        }


        public override string ToString()
        {
            return Name;
        }

        /// <summary>
        /// Takes only direct Kommunikation children whose Medium converts to the integer 1. A
        /// missing Medium converts to null and is skipped, and a non-numeric one throws
        /// FormatException. Nummer and Notiz are copied unformatted and are null when absent.
        /// </summary>
        public void ReadKommunikationen(XElement kommunikationen)
        {
            // The namespace comes from the element passed in, so child names match the namespace
            // of the loaded document.
            XNamespace nameSpace = kommunikationen.Name.Namespace;
            // Medium = 1 -> Telefon
            foreach (XElement el in kommunikationen.Elements(nameSpace + "Kommunikation").Where(el => (int?)el.Element(nameSpace + "Medium") == 1))
            {
                Kommunikation kommunikation = new Kommunikation();
                kommunikation.Telefonnummer = (string)el.Element(nameSpace + "Nummer");
                kommunikation.TelefonBemerkung = (string)el.Element(nameSpace + "Notiz");
                this.kommunikationen.Add(kommunikation);
            }
        }

        public int CompareTo(CtiListItem other)
        {
            return this.Name.CompareTo(other.Name);
        }
    }


    /// <summary>
    /// Init only appends, so calling it again on the same instance adds every entry a second time
    /// before sorting.
    /// </summary>
    public class AdressatenList : List<CtiListItem>
    {

        /// <summary>
        /// Contract, data environment and element name are passed together to the request helper to
        /// select the KontaktDetail collection.
        /// </summary>
        const string contractIdentifier = "Datev.Sdd.Contract.Browse.1.2";
        const string dataEnvironment = "Datev.DataEnvironment.Default";
        const string elementName = "KontaktDetail";
        /// <summary>
        /// An empty filter expression requests the collection without restriction.
        /// </summary>
        const string filterExpressionEmpty = "";
        /// <summary>
        /// Keeps only entries whose Status field is not equal to the string "0".
        /// </summary>
        const string filterExpressionOnlyActiveAdressaten = @"<FilterExpression>
                                                                        <ComparisonExpression operator=""NOT EQUAL TO""> 
                                                                          <LeftOperand>
                                                                            <Field name=""@Status""/>
                                                                          </LeftOperand>
                                                                          <RightOperand>
                                                                            <Literal type=""String"" value=""0""/>
                                                                          </RightOperand>
                                                                        </ComparisonExpression>
                                                                    </FilterExpression>";

        /// <summary>
        /// Any filter value other than OnlyActiveAdressaten loads every entry without filtering.
        /// </summary>
        public void Init(IRequestHelper requestHelper, IRequestHandler requestHandler, AdressatenFilter filter)
        {
            // Create a request to get all KontaktDetail
            string XQuery;
            if (filter == AdressatenFilter.OnlyActiveAdressaten)
            {
                XQuery = filterExpressionOnlyActiveAdressaten;
            }
            else
            {
                XQuery = filterExpressionEmpty;
            }
            // The filter string chosen above is the only part of the request that depends on the
            // filter argument.
            Request request = requestHelper.CreateDataObjectCollectionAccessReadRequest(elementName, contractIdentifier, dataEnvironment, XQuery);

            // Execute the request
            using (Response response = requestHandler.Execute(request))
            {
                // The using statement tolerates a null response, so this check is what turns a
                // missing response into an exception.
                if (response == null)
                {
                    throw new ArgumentNullException("response");
                }

                // Check if the data from UI manager contains any data
                if (response.HasData)
                {
                    // The whole response is read into one XML tree, and the root's namespace is
                    // reused for every element lookup below.
                    XElement inst = XElement.Load(response.CreateReader());
                    if (inst == null) { throw new Exception("XElement inst ist NULL"); }

                    XNamespace nameSpace = inst.Name.Namespace;

                    // Descendants finds KontaktDetail elements at any depth; elements with a
                    // missing or empty ID attribute are skipped.
                    foreach (XElement el in inst.Descendants(nameSpace + elementName).Where(el => !string.IsNullOrEmpty((string)el.Attribute("ID"))))
                    {
                        XElement kontakt = el.Element(nameSpace + "Kontakt");
                        // Entries without a Kontakt child are dropped without a log entry.
                        if (kontakt != null)
                        {
                            // Name is null when the Kontakt element has no Langname child.
                            CtiListItem listItem = new CtiListItem((string)el.Attribute("ID"), (string)kontakt.Element(nameSpace + "Langname"));
                            if (listItem == null) { throw new OutOfMemoryException("Beim Anlegen eines InstitutionenListItem."); }

                            // Kommunikationen mit Telefonnummern
                            XElement komm = kontakt.Element(nameSpace + "Kommunikationen");
                            if (komm != null)
                            {
                                // Only Kontakt/Kommunikationen is read; a Kommunikationen element
                                // elsewhere is ignored.
                                listItem.ReadKommunikationen(komm);
                            }
                            this.Add(listItem);
                        }
                    }
                }
                else
                {
                    // The list keeps whatever it held before and is still sorted below.
                    Console.WriteLine("Response has no data");
                }
            }
            // Sorting runs after the response is disposed and also when no data arrived.
            this.Sort();
        }

    }
}
