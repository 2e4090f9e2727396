/*
 * Declares data contracts for the service's value lists: currencies, countries, industries, job
 * types, salary frequencies and salary bands. Each item type is paired with a List-derived
 * collection that DataContractSerializer reads and writes in the service's XML namespace.
 */
using System.Collections.Generic;
using System.Runtime.Serialization;

namespace LanvoTo.API
{
    [DataContract(Namespace = GlobalConstants.WEB_NAMESPACE)]
    public class Currency
    {
        /// <summary>
        /// No Name is set, so the element is named ID; a null ID is still written, since
        /// EmitDefaultValue keeps its default of true.
        /// </summary>
        [DataMember]
        public string ID { get; set; }
    }

    /// <summary>
    /// The serializer fills a collection contract through its parameterless constructor and the Add
    /// that List supplies, one call per item read.
    /// </summary>
    [CollectionDataContract(Namespace = GlobalConstants.WEB_NAMESPACE)]
    public class CurrencyCollection : List<Currency>
    {
    }

    [DataContract(Namespace = GlobalConstants.WEB_NAMESPACE)]
    public class Country
    {
    }

    [CollectionDataContract(Namespace = GlobalConstants.WEB_NAMESPACE)]
    public class CountryCollection : List<Country>
    {
    }

    [DataContract(Namespace = GlobalConstants.WEB_NAMESPACE)]
    public class Industry
    {
    }

    [CollectionDataContract(Namespace = GlobalConstants.WEB_NAMESPACE)]
    public class IndustryCollection : List<Industry>
    {
    }

    [DataContract(Namespace = GlobalConstants.WEB_NAMESPACE)]
    public class JobType
    {
    }

    [CollectionDataContract(Namespace = GlobalConstants.WEB_NAMESPACE)]
    public class JobTypeCollection : List<JobType>
    {
    }

    [DataContract(Namespace = GlobalConstants.WEB_NAMESPACE)]
    public class SalaryFrequency
    {
    }

    [CollectionDataContract(Namespace = GlobalConstants.WEB_NAMESPACE)]
    public class SalaryFrequencyCollection : List<SalaryFrequency>
    {
    }

    [DataContract(Namespace = GlobalConstants.WEB_NAMESPACE)]
    public class SalaryBands
    {
    }

    [CollectionDataContract(Namespace = GlobalConstants.WEB_NAMESPACE)]
    public class SalaryBandsCollection : List<SalaryBands>
    {
    }
}
