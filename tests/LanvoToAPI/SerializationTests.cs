using System;
using System.Linq;
using System.Net.Http;
using System.Xml;
using LanvoTo.API;
using Xunit;

namespace Tests.LanvoToAPI
{
    public class SerializationTests
    {
        [Fact]
        public void APITypes_RoundTrip()
        {
            // Writes the search to XML text and reads it back, and both fields that were set must
            // survive the trip.
            var text = APITypes.ToString(new JobSearch { Page = 2, JobIDsOnly = true });
            var search = APITypes.FromString<JobSearch>(text);

            Assert.Equal(2, search.Page);
            Assert.True(search.JobIDsOnly);
            // A document with the wrong root element gives null by default, and only throwOnError
            // turns that into an exception.
            Assert.Null(APITypes.FromString<JobSearch>("<NotAJobSearch/>"));
            Assert.ThrowsAny<Exception>(() => APITypes.FromString<JobSearch>("<NotAJobSearch/>", throwOnError: true));
            Assert.Throws<ArgumentNullException>(() => APITypes.ToString(null));
        }

        [Fact]
        public void ValueListsIndex_IsAListOfNamedValueLists()
        {
            var index = new ValueListsIndex();
            index.Add(new ValueListsIndex.KVP { Key = "Industries", Value = new ValueList() });
            index.Add(new ValueListsIndex.KVP { Key = "JobTypes", Value = new ValueList() });

            var text = APITypes.ToString(index);
            var xml = new XmlDocument();
            xml.LoadXml(text);
            // Each KVP becomes one ValueList element under the root. It holds the key in a Name
            // child and the list in a List child, all in the web namespace.
            var entries = xml.DocumentElement.ChildNodes.Cast<XmlElement>().ToList();

            Assert.Equal("ValueListsIndex", xml.DocumentElement.LocalName);
            Assert.Equal(GlobalConstants.WEB_NAMESPACE, xml.DocumentElement.NamespaceURI);
            Assert.Equal(new[] { "ValueList", "ValueList" }, entries.Select(e => e.LocalName));
            // The two-argument XmlElement indexer returns the first child element with that local
            // name and namespace.
            Assert.Equal(new[] { "Industries", "JobTypes" }, entries.Select(e => e["Name", GlobalConstants.WEB_NAMESPACE].InnerText));
            Assert.All(entries, e => Assert.NotNull(e["List", GlobalConstants.WEB_NAMESPACE]));

            // Reading back keeps the entry order, and the indexer finds a list by its key.
            var read = APITypes.FromString<ValueListsIndex>(text, throwOnError: true);
            Assert.Equal(new[] { "Industries", "JobTypes" }, read.Select(kvp => kvp.Key));
            Assert.NotNull(read["JobTypes"]);
        }

        [Fact]
        public void GetRequestID_FromThePragmaHeader()
        {
            var response = new HttpResponseMessage { RequestMessage = new HttpRequestMessage() };
            response.Headers.TryAddWithoutValidation("Pragma", "no-cache, requestid=abc123");
            var unknown = new HttpResponseMessage { RequestMessage = new HttpRequestMessage() };

            Assert.Equal("abc123", response.GetRequestID());
            Assert.Equal(HttpResponseMessageExtensions.UnknownRequestID, unknown.GetRequestID());
        }
    }
}
