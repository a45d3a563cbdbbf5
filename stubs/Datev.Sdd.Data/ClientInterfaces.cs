// Stand-in for the DATEV SDD client interfaces (Datev.Sdd.Data.ClientInterfaces): the request and response
// types that 014_DatevWrapper uses; Proxy in ClientPlugIn.cs answers the requests.
using System.Xml;
using System.Xml.Linq;

namespace Datev.Sdd.Data.ClientInterfaces
{
    public interface IRequestHelper
    {
        Request CreateDataObjectCollectionAccessReadRequest(string elementName, string contractIdentifier, string dataEnvironment, string filterExpression);
    }

    public interface IRequestHandler
    {
        Response Execute(Request request);
    }

    public class Request
    {
        public string ElementName { get; set; }
        public string ContractIdentifier { get; set; }
        public string DataEnvironment { get; set; }
        public string FilterExpression { get; set; }
    }

    public class Response : IDisposable
    {
        private readonly XElement _data;

        public Response(XElement data)
        {
            _data = data;
        }

        public bool HasData => _data.HasElements;

        public XmlReader CreateReader() => _data.CreateReader();

        public void Dispose()
        {
        }
    }
}
