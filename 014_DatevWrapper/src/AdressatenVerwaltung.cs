/*
 * Answers the two IPC requests by querying the Datev.Sdd data service and sending the result back
 * as JSON. GetAdressatenList reads KontaktDetail records, restricted to ID, long name and
 * communication columns and ordered by long name. GetInstitutionenList reads every TELEFONIE
 * record of the institution contract. Both turn each record into a Contact subtype and pass its
 * Kommunikationen to ReadKommunikationen, which keeps only telephone entries with a non-blank
 * number after E.164 formatting. Both methods then serialize the list with Json.NET and send it
 * through ClientHandler.Instance.ClientPlug. They run under one shared lock.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Xml.Linq;
using Datev.Sdd.Data.ClientInterfaces;
using Datev.Sdd.Data.ClientPlugIn;
using Newtonsoft.Json;

namespace DatevWrapper
{
    /// <summary>
    /// Created by DatevSDDController and invoked from ClientHandler's socket callback when a
    /// request ID arrives.
    /// </summary>
    public class AdressatenVerwaltung
    {
        /// <summary>
        /// Keeps the two queries and their SendMessage calls from overlapping, since SocketClient
        /// keeps its wait events and error flag in instance fields.
        /// </summary>
        private object _sync = new object();

        const string contractIdentifier = "Datev.Sdd.Contract.Browse.1.2";
        const string dataEnvironment = "Datev.DataEnvironment.Default";

        /// <summary>
        /// Element name of the contact collection within the browse contract.
        /// </summary>
        const string elementNameKontaktTelefonDetail = "KontaktDetail";

        /// <summary>
        /// The institution query uses its own contract but the same data environment.
        /// </summary>
        const string contractIdentifierInst = "Datev.Inst.Contract.1.0";
        const string elementNameInstTelefonie = "TELEFONIE";

        /// <summary>
        /// Requests only the ID, Kontakt/Langname and Kontakt/Kommunikationen columns, ordered
        /// ascending by long name. The sent list therefore follows the server's order and is not
        /// sorted locally.
        /// </summary>
        private const string filterExpressionForTelefonDetail = @"
					<FilterExpression>
					  <ShowColumns  list=""@ID,Kontakt/Langname,Kontakt/Kommunikationen""/>
					  <Order><OrderField name=""Kontakt/Langname"" direction=""ASCENDING""/></Order>
					</FilterExpression>";

        //========================================================================================================
        public void GetAdressatenList()
        {
            lock (this._sync)
            {
                List<Adressat> result = new List<Adressat>();

                // Helper and handler come from the shared Proxy instance on each call rather than
                // being stored in this class.
                IRequestHelper requestHelper = Proxy.Instance.RequestHelper;
                IRequestHandler requestHandler = Proxy.Instance.RequestHandler;

                Request request = requestHelper.CreateDataObjectCollectionAccessReadRequest(elementNameKontaktTelefonDetail, contractIdentifier, dataEnvironment, filterExpressionForTelefonDetail);

                using (Response response = requestHandler.Execute(request))
                {
                    // Check if the data from UI manager contains any data
                    if (response.HasData)
                    {
                        Utils.Log("Adressaten-Response hat Daten");
                        // The response stream is loaded as one XML tree, and its root namespace is
                        // used for all lookups below.
                        XElement inst = XElement.Load(response.CreateReader());
                        if (inst == null) { throw new Exception("XElement inst ist NULL"); }

                        XNamespace nameSpace = inst.Name.Namespace;

                        // Elements with a missing or empty ID attribute are skipped.
                        foreach (XElement el in inst.Descendants(nameSpace + elementNameKontaktTelefonDetail).Where(el => !string.IsNullOrEmpty((string)el.Attribute("ID"))))
                        {
                            XElement kontakt = el.Element(nameSpace + "Kontakt");
                            if (kontakt != null)
                            {
                                // Name is null when Langname is missing; Bemerkung is never set
                                // here, so it serializes as null.
                                Adressat adressat = new Adressat{ Id = (string)el.Attribute("ID"), Name = (string)kontakt.Element(nameSpace + "Langname") };

                                // Kommunikationen mit Telefonnummern
                                XElement komm = kontakt.Element(nameSpace + "Kommunikationen");
                                if (komm != null)
                                {
                                    // Only Kontakt/Kommunikationen is read for contacts.
                                    this.ReadKommunikationen(adressat, komm);
                                }

                                result.Add(adressat);
                            }
                        }
                    }
                    else
                    {
                        // No data still leads to the send below, with an empty list serialized as
                        // "[]".
                        Utils.Log("Response hat keine Daten");
                    }
                }

                // If no ClientHandler exists or its ClientPlug is null, the result is dropped
                // silently. Otherwise each Adressat is serialized with Id, Name, Bemerkung and
                // Numbers.
                ClientHandler.Instance?.ClientPlug?.SendMessage(IPC.Messages.Adressaten.ID, JsonConvert.SerializeObject(result));
            }
        }

        //========================================================================================================
        public void GetInstitutionenList()
        {
            lock (this._sync)
            {
                List<Institution> result = new List<Institution>();

                IRequestHelper requestHelper = Proxy.Instance.RequestHelper;
                IRequestHandler requestHandler = Proxy.Instance.RequestHandler;

                // An empty filter returns every TELEFONIE record with all columns, in server
                // order.
                Request request = requestHelper.CreateDataObjectCollectionAccessReadRequest(elementNameInstTelefonie, contractIdentifierInst, dataEnvironment, string.Empty);

                using (Response response = requestHandler.Execute(request))
                {
                    if (response == null)
                    {
                        throw new ArgumentNullException("response");
                    }

                    // Check if the data from UI manager contains any data
                    if (response.HasData)
                    {
                        Utils.Log("Institutionen-Response hat Daten");
                        XElement inst = XElement.Load(response.CreateReader());
                        if (inst == null) { throw new Exception("XElement inst ist NULL"); }

                        XNamespace nameSpace = inst.Name.Namespace;

                        foreach (XElement el in inst.Descendants(nameSpace + elementNameInstTelefonie).Where(el => !string.IsNullOrEmpty((string)el.Attribute("ID"))))
                        {
                            // Institutions take Name from a direct Name child; there is no Kontakt
                            // wrapper here, unlike contacts.
                            Institution listItem = new Institution { Id = (string)el.Attribute("ID"), Name = (string)el.Element(nameSpace + "Name") };

                            // Kommunikationen mit Telefonnummern
                            XElement komm = el.Element(nameSpace + "Kommunikationen");
                            if (komm != null)
                            {
                                // Kommunikationen is looked up directly under the TELEFONIE
                                // element.
                                ReadKommunikationen(listItem, komm);
                            }
                            result.Add(listItem);
                        }
                    }
                    else
                    {
                        Console.WriteLine("Response has no data");
                    }

                    // Sent inside the using block, so before the response is disposed; an empty
                    // result still sends "[]".
                    ClientHandler.Instance?.ClientPlug?.SendMessage(IPC.Messages.Institutionen.ID, JsonConvert.SerializeObject(result));
                }

            }
        }

        /// <summary>
        /// Read the kommunikation node and add it to the kontakt
        /// </summary>
        /// <param name="contact"></param>
        /// <param name="kommunikationen"></param>
        private void ReadKommunikationen(Contact contact, XElement kommunikationen)
        {
            // Namespace taken from the Kommunikationen element so Kommunikation, Medium, Nummer
            // and Notiz lookups match it.
            XNamespace nameSpaceKomm = kommunikationen.Name.Namespace;
            // Medium = 1 -> Telefon
            foreach (XElement el in kommunikationen.Elements(nameSpaceKomm + "Kommunikation").Where(el => (int?)el.Element(nameSpaceKomm + "Medium") == 1))
            {
                Kommunikation kommunikation = new Kommunikation();
                kommunikation.Telefonnummer = (string)el.Element(nameSpaceKomm + "Nummer");
                // Replaces the raw number with its E.164 form, treating up to 4 characters as
                // internal. Example: "0711 123456" in region DE becomes "+49711123456". Short
                // numbers, numbers starting with "*", numbers with letters and unparsable ones
                // come back sanitized but unformatted, and null stays null.
                kommunikation.Telefonnummer = Utils.FormatPhonenumberE164(kommunikation.Telefonnummer, Constants.MAX_INTERN_LENGTH);

                // The service's own normalized number is kept unchanged next to the formatted one.
                kommunikation.DatevNormierteNummer = (string)el.Element(nameSpaceKomm + "NormierteNummer");
                kommunikation.TelefonBemerkung = (string)el.Element(nameSpaceKomm + "Notiz");

                // Entries whose number is null, empty or whitespace are dropped;
                // FormatPhonenumberE164 returns such input unchanged, so this check removes them.
                if (!string.IsNullOrWhiteSpace(kommunikation.Telefonnummer))
                {
                    contact.Numbers.Add(kommunikation);
                }
            }
        }

    }
}
