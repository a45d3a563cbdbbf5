// Stand-in for the DATEV SDD client plug-in (Datev.Sdd.Data.ClientPlugIn): instead of the DATEV data service it
// reads the records from a local XML data file, named by the environment variable DATEV_SDD_DATA_FILE:
//   <SddData><Contract name="Datev.Sdd.Contract.Browse.1.2"><KontaktDetail ID="1">...</KontaktDetail></Contract></SddData>
// A read request returns the records of the contract and element asked, filtered, ordered and cut to the columns
// its FilterExpression names (ComparisonExpression, Order/OrderField, ShowColumns).
using System.Xml.Linq;
using Datev.Sdd.Data.ClientInterfaces;

namespace Datev.Sdd.Data.ClientPlugIn
{
    public class Proxy : IRequestHelper, IRequestHandler
    {
        public const string DataFileVariable = "DATEV_SDD_DATA_FILE";

        public static Proxy Instance { get; } = new Proxy();

        public IRequestHelper RequestHelper => this;

        public IRequestHandler RequestHandler => this;

        public Request CreateDataObjectCollectionAccessReadRequest(string elementName, string contractIdentifier, string dataEnvironment, string filterExpression)
        {
            return new Request { ElementName = elementName, ContractIdentifier = contractIdentifier, DataEnvironment = dataEnvironment, FilterExpression = filterExpression };
        }

        public Response Execute(Request request)
        {
            string path = Environment.GetEnvironmentVariable(DataFileVariable);
            if (string.IsNullOrEmpty(path))
            {
                throw new InvalidOperationException(DataFileVariable + " is not set");
            }

            XElement root = XElement.Load(path);
            XNamespace ns = root.Name.Namespace;
            IEnumerable<XElement> records = root.Elements(ns + "Contract")
                .Where(c => (string)c.Attribute("name") == request.ContractIdentifier)
                .Elements(ns + request.ElementName);

            if (!string.IsNullOrWhiteSpace(request.FilterExpression))
            {
                XElement filter = XElement.Parse(request.FilterExpression);
                XElement comparison = filter.Element("ComparisonExpression");
                if (comparison != null)
                {
                    records = records.Where(r => Matches(r, comparison)).ToList();
                }
                XElement order = filter.Element("Order")?.Element("OrderField");
                if (order != null)
                {
                    string field = (string)order.Attribute("name");
                    records = (string)order.Attribute("direction") == "DESCENDING"
                        ? records.OrderByDescending(r => Value(r, field), StringComparer.CurrentCulture)
                        : records.OrderBy(r => Value(r, field), StringComparer.CurrentCulture);
                }
                string columns = (string)filter.Element("ShowColumns")?.Attribute("list");
                if (columns != null)
                {
                    records = records.Select(r => Project(r, columns.Split(','))).ToList();
                }
            }

            return new Response(new XElement(ns + "DataObjectCollection", records));
        }

        private static bool Matches(XElement record, XElement comparison)
        {
            string field = (string)comparison.Element("LeftOperand")?.Element("Field")?.Attribute("name");
            string literal = (string)comparison.Element("RightOperand")?.Element("Literal")?.Attribute("value");
            bool equal = Value(record, field) == literal;
            switch ((string)comparison.Attribute("operator"))
            {
                case "EQUAL TO": return equal;
                case "NOT EQUAL TO": return !equal;
                default: throw new NotSupportedException("operator " + (string)comparison.Attribute("operator"));
            }
        }

        /// <summary>
        /// Value at a column path such as "@ID" or "Kontakt/Langname"; null when it is missing.
        /// </summary>
        private static string Value(XElement record, string path)
        {
            string[] steps = path.Trim().Split('/');
            XElement el = record;
            foreach (string step in steps.Take(steps.Length - 1))
            {
                el = el?.Element(record.Name.Namespace + step);
            }
            string last = steps.Last();
            return last.StartsWith("@") ? (string)el?.Attribute(last.Substring(1)) : (string)el?.Element(record.Name.Namespace + last);
        }

        /// <summary>
        /// Copy of the record holding only the given columns, each under the elements of its path.
        /// </summary>
        private static XElement Project(XElement record, string[] columns)
        {
            XNamespace ns = record.Name.Namespace;
            XElement result = new XElement(record.Name);
            foreach (string column in columns)
            {
                string[] steps = column.Trim().Split('/');
                XElement source = record;
                XElement target = result;
                foreach (string step in steps.Take(steps.Length - 1))
                {
                    source = source?.Element(ns + step);
                    if (source != null && target.Element(ns + step) == null)
                    {
                        target.Add(new XElement(ns + step));
                    }
                    target = target.Element(ns + step);
                }
                string last = steps.Last();
                if (last.StartsWith("@") && source?.Attribute(last.Substring(1)) != null)
                {
                    target.SetAttributeValue(last.Substring(1), (string)source.Attribute(last.Substring(1)));
                }
                else if (source?.Element(ns + last) != null)
                {
                    target.Add(new XElement(source.Element(ns + last)));
                }
            }
            return result;
        }
    }
}
