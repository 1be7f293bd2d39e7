using System.ComponentModel;

namespace IBM.Watson.DeveloperCloud.Services.AlchemyAPI.v1
{
    /// <summary>
    /// Entity subtypes, grouped by primary type
    /// Note these are just the enumeration values themselves.
    ///   your code should be able to handle entity types that are not enumerated
    ///   here; but check carefully!
    /// </summary>
    public enum EntityPrimaryType
    {
        /// <summary>
        /// Represents a None value.
        /// </summary>
        [Description("")]
        NONE = -1,

        /// <summary>
        /// anatomy-based entity type
        /// </summary>
        [Description("Anatomy")]
        Anatomy,

        /// <summary>
        /// holidays
        /// </summary>
        [Description("Anniversary")]
        Anniversary,

        /// <summary>
        /// entity types for which AlchemyAPI officially maintains and supports a vocabulary of named entities, each  of which may also have aliases. findEntities will normalize entities of these types according to the standard vocabulary. All other named entity types are proposed by our naive keyword extractor.
        /// </summary>
        [Description("Automobile")]
        Automobile,

        /// <summary>
        /// cities, towns, municipality (officially supported)
        /// </summary>
        [Description("City")]
        City,

        /// <summary>
        /// companies (officially supported)
        /// </summary>
        [Description("Company")]
        Company,

        /// <summary>
        /// continents (officially supported)
        /// </summary>
        [Description("Continent")]
        Continent,

        /// <summary>
        /// countries or other nations (officially supported)
        /// </summary>
        [Description("Country")]
        Country,

        /// <summary>
        /// crimes or other transgressions (officially supported)
        /// </summary>
        [Description("Crime")]
        Crime,

        /// <summary>
        /// academic degree
        /// </summary>
        [Description("Degree")]
        Degree,

        /// <summary>
        /// rugs and skin care products
        /// </summary>
        [Description("Drug")]
        Drug,

        /// <summary>
        /// prizes (officially supported)
        /// </summary>
        [Description("EntertainmentAward")]
        EntertainmentAward,

        /// <summary>
        /// buildings (officially supported)
        /// </summary>
        [Description("Facility")]
        Facility,

        /// <summary>
        /// professions, such as architecture, engineering, law, or business
        /// </summary>
        [Description("FieldTerminology")]
        FieldTerminology,

        /// <summary>
        /// DOW, FTSE, NASDAQ, NIKKEI, etc (officially supported)
        /// </summary>
        [Description("FinancialMarketIndex")]
        FinancialMarketIndex,

        /// <summary>
        /// Mountain, Bay, Lake, Boundary, Drainage, Forest, Baltic Region (officially supported)
        /// </summary>
        [Description("GeographicFeature")]
        GeographicFeature,

        /// <summary>
        /// infections and diseases
        /// </summary>
        [Description("HealthCondition")]
        HealthCondition,

        /// <summary>
        /// national and religious holidays
        /// </summary>
        [Description("Holiday")]
        Holiday,

        /// <summary>
        /// Secretary, Coordinator, Chief executive officer, Designate, analyst, ...
        /// </summary>
        [Description("JobTitle")]
        JobTitle,

        /// <summary>
        /// (officially supported)
        /// </summary>
        [Description("Movie")]
        Movie,

        /// <summary>
        /// (officially supported)
        /// </summary>
        [Description("MusicGroup")]
        MusicGroup,

        /// <summary>
        /// meteorological events
        /// </summary>
        [Description("NaturalDisaster")]
        NaturalDisaster,

        /// <summary>
        /// MacOS, Red Hat Linux, Windows 7, etc (officially supported)
        /// </summary>
        [Description("OperatingSystem")]
        OperatingSystem,

        /// <summary>
        /// companies, non-profits, government agencies, regulatory bodies, judicial bodies,  supranational entities (officially supported)
        /// </summary>
        [Description("Organization")]
        Organization,

        /// <summary>
        /// (officially supported)
        /// </summary>
        [Description("Person")]
        Person,

        /// <summary>
        /// (officially supported)
        /// </summary>
        [Description("PrintMedia")]
        PrintMedia,

        /// <summary>
        /// (officially supported)
        /// </summary>
        [Description("Product")]
        Product,

        /// <summary>
        /// (officially supported)
        /// </summary>
        [Description("ProfessionalDegree")]
        ProfessionalDegree,

        /// <summary>
        /// (officially supported)
        /// </summary>
        [Description("RadioProgram")]
        RadioProgram,

        /// <summary>
        /// (officially supported)
        /// </summary>
        [Description("RadioStation")]
        RadioStation,

        /// <summary>
        /// (officially supported)
        /// </summary>
        [Description("Region")]
        Region,

        /// <summary>
        /// (officially supported)
        /// </summary>
        [Description("Sport")]
        Sport,

        /// <summary>
        /// (officially supported)
        /// </summary>
        [Description("SportingEvent")]
        SportingEvent,

        /// <summary>
        /// provinces, states, or other relatively large political jurisdictions 
        /// within a single country (officially supported)
        /// </summary>
        [Description("StateOrCounty")]
        StateOrCounty,

        /// <summary>
        /// (officially supported)
        /// </summary>
        [Description("Technology")]
        Technology,

        /// <summary>
        /// a regularly scheduled television program that arrives at each episode with the same title
        /// </summary>
        [Description("TelevisionShow")]
        TelevisionShow,

        /// <summary>
        /// (officially supported)
        /// </summary>
        [Description("TelevisionStation")]
        TelevisionStation,

        /// <summary>
        /// A string composed by ASCII characters, following RFC 2822 rules
        /// </summary>
        [Description("EmailAddress")]
        EmailAddress,

        /// <summary>
        /// A string composed by ASCII characters, following RFC 2822 rules
        /// </summary>
        [Description("TwitterHandle")]
        TwitterHandle,

        /// <summary>
        /// A string composed by alphanumeric ASCII characters, following RFC 2959 rules
        /// </summary>
        [Description("Hashtag")]
        Hashtag,

        /// <summary>
        /// IPv4 and IPv6 addresses
        /// </summary>
        [Description("IPAddress")]
        IPAddress,

        /// <summary>
        /// percentages as decimals
        /// </summary>
        [Description("Quantity")]
        Quantity,

        /// <summary>
        /// currency values, quantity and denomination
        /// </summary>
        [Description("Money")]
        Money,

        /// <summary>
        /// Placeholder for unrecognized entity type
        /// </summary>
        [Description("")]
        NAN,
    }
}
