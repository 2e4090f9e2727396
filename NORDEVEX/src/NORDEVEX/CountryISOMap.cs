using System;
using System.Collections.Generic;

namespace NORDEVEX
{
    /// <summary>
    /// Two-way lookup between ISO 3166 alpha-3 and alpha-2 country codes. Both tables are built on
    /// first use and then only read, and lookups ignore letter case.
    /// </summary>
    public static class CountryISOMap
    {
        /// <summary>
        /// The alpha-3 to alpha-2 table is the only source. The reverse table is derived from it,
        /// so any new country goes only into BuildISO3To2Map.
        /// </summary>
        private static readonly Lazy<Dictionary<string, string>> _iso3To2Map = new Lazy<Dictionary<string, string>>(() => BuildISO3To2Map());

        /// <summary>
        /// Building this table forces the alpha-3 table to be built first, because BuildISO2To3Map
        /// reads _iso3To2Map.Value. The two Lazy fields therefore cannot be built in the opposite
        /// order.
        /// </summary>
        private static readonly Lazy<Dictionary<string, string>> _iso2To3Map = new Lazy<Dictionary<string, string>>(() => BuildISO2To3Map());

        /// <summary>
        /// Inverts the alpha-3 table into an alpha-2 to alpha-3 table that ignores letter case, so
        /// "us" and "US" both give "USA".
        /// </summary>
        private static Dictionary<string, string> BuildISO2To3Map()
        {
            Dictionary<string, string> iso2To3Map = new Dictionary<string, string>(StringComparer.OrdinalIgnoreCase);

            // If two alpha-3 codes ever map to the same alpha-2 code, the later one in enumeration
            // order silently wins. Every alpha-2 value must stay unique for the inverse to be
            // exact.
            foreach (var kvp in _iso3To2Map.Value)
            {
                // The indexer is used instead of Add, so a duplicate alpha-2 value overwrites the
                // earlier entry rather than throwing.
                iso2To3Map[kvp.Value] = kvp.Key;
            }

            return iso2To3Map;
        }

        /// <summary>
        /// Builds the primary table, keyed by alpha-3 code and ignoring letter case.
        /// </summary>
        private static Dictionary<string, string> BuildISO3To2Map()
        {
            // OrdinalIgnoreCase compares keys without regard to culture, so lookups behave the
            // same under every device locale. A culture-sensitive comparer could give different
            // results under locales with unusual casing rules.
            Dictionary<string, string> iso3To2Map = new Dictionary<string, string>(StringComparer.OrdinalIgnoreCase);
            // The entries are assigned with the indexer, so a repeated alpha-3 key would replace
            // the earlier value rather than throw. Each alpha-2 value must also appear only once,
            // or the reverse table loses an entry.
            iso3To2Map["ABW"] = "AW"; //Aruba
            iso3To2Map["AFG"] = "AF"; //Afghanistan
            iso3To2Map["AGO"] = "AO"; //Angola
            iso3To2Map["AIA"] = "AI"; //Anguilla
            iso3To2Map["ALA"] = "AX"; //Åland Islands
            iso3To2Map["ALB"] = "AL"; //Albania
            iso3To2Map["AND"] = "AD"; //Andorra
            iso3To2Map["ARE"] = "AE"; //United Arab Emirates
            iso3To2Map["ARG"] = "AR"; //Argentina
            iso3To2Map["ARM"] = "AM"; //Armenia
            // Besides the officially assigned codes, the table includes reserved codes such as
            // ASC/AC, CPT/CP, DGA/DG and TAA/TA. Lookups by these codes therefore succeed.
            iso3To2Map["ASC"] = "AC"; //Ascension Island
            iso3To2Map["ASM"] = "AS"; //American Samoa
            iso3To2Map["ATA"] = "AQ"; //Antarctica
            iso3To2Map["ATF"] = "TF"; //French Southern Territories
            iso3To2Map["ATG"] = "AG"; //Antigua and Barbuda
            iso3To2Map["AUS"] = "AU"; //Australia
            iso3To2Map["AUT"] = "AT"; //Austria
            iso3To2Map["AZE"] = "AZ"; //Azerbaijan
            iso3To2Map["BDI"] = "BI"; //Burundi
            iso3To2Map["BEL"] = "BE"; //Belgium
            iso3To2Map["BEN"] = "BJ"; //Benin
            iso3To2Map["BES"] = "BQ"; //Bonaire, Sint Eustatius and Saba
            iso3To2Map["BFA"] = "BF"; //Burkina Faso
            iso3To2Map["BGD"] = "BD"; //Bangladesh
            iso3To2Map["BGR"] = "BG"; //Bulgaria
            iso3To2Map["BHR"] = "BH"; //Bahrain
            iso3To2Map["BHS"] = "BS"; //Bahamas
            iso3To2Map["BIH"] = "BA"; //Bosnia and Herzegovina
            iso3To2Map["BLM"] = "BL"; //Saint Barthélemy
            iso3To2Map["BLR"] = "BY"; //Belarus
            iso3To2Map["BLZ"] = "BZ"; //Belize
            iso3To2Map["BMU"] = "BM"; //Bermuda
            iso3To2Map["BOL"] = "BO"; //Bolivia, Plurinational State of
            iso3To2Map["BRA"] = "BR"; //Brazil
            iso3To2Map["BRB"] = "BB"; //Barbados
            iso3To2Map["BRN"] = "BN"; //Brunei Darussalam
            iso3To2Map["BTN"] = "BT"; //Bhutan
            iso3To2Map["BVT"] = "BV"; //Bouvet Island
            iso3To2Map["BWA"] = "BW"; //Botswana
            iso3To2Map["CAF"] = "CF"; //Central African Republic
            iso3To2Map["CAN"] = "CA"; //Canada
            iso3To2Map["CCK"] = "CC"; //Cocos (Keeling) Islands
            iso3To2Map["CHE"] = "CH"; //Switzerland
            iso3To2Map["CHL"] = "CL"; //Chile
            iso3To2Map["CHN"] = "CN"; //China
            iso3To2Map["CIV"] = "CI"; //Côte d'Ivoire
            iso3To2Map["CMR"] = "CM"; //Cameroon
            iso3To2Map["COD"] = "CD"; //Congo, the Democratic Republic of the
            iso3To2Map["COG"] = "CG"; //Congo
            iso3To2Map["COK"] = "CK"; //Cook Islands
            iso3To2Map["COL"] = "CO"; //Colombia
            // Several alpha-2 codes do not match the first two letters of the alpha-3 code, for
            // example COM gives KM, CYM gives KY and SRB gives RS. The mapping therefore cannot be
            // derived by truncating the alpha-3 code.
            iso3To2Map["COM"] = "KM"; //Comoros
            iso3To2Map["CPT"] = "CP"; //Clipperton Island
            iso3To2Map["CPV"] = "CV"; //Cape Verde
            iso3To2Map["CRI"] = "CR"; //Costa Rica
            iso3To2Map["CUB"] = "CU"; //Cuba
            iso3To2Map["CUW"] = "CW"; //Curaçao
            iso3To2Map["CXR"] = "CX"; //Christmas Island
            iso3To2Map["CYM"] = "KY"; //Cayman Islands
            iso3To2Map["CYP"] = "CY"; //Cyprus
            iso3To2Map["CZE"] = "CZ"; //Czech Republic
            iso3To2Map["DEU"] = "DE"; //Germany
            iso3To2Map["DGA"] = "DG"; //Diego Garcia
            iso3To2Map["DJI"] = "DJ"; //Djibouti
            iso3To2Map["DMA"] = "DM"; //Dominica
            iso3To2Map["DNK"] = "DK"; //Denmark
            iso3To2Map["DOM"] = "DO"; //Dominican Republic
            iso3To2Map["DZA"] = "DZ"; //Algeria
            iso3To2Map["ECU"] = "EC"; //Ecuador
            iso3To2Map["EGY"] = "EG"; //Egypt
            iso3To2Map["ERI"] = "ER"; //Eritrea
            iso3To2Map["ESH"] = "EH"; //Western Sahara
            iso3To2Map["ESP"] = "ES"; //Spain
            iso3To2Map["EST"] = "EE"; //Estonia
            iso3To2Map["ETH"] = "ET"; //Ethiopia
            iso3To2Map["FIN"] = "FI"; //Finland
            iso3To2Map["FJI"] = "FJ"; //Fiji
            iso3To2Map["FLK"] = "FK"; //Falkland Islands (Malvinas)
            iso3To2Map["FRA"] = "FR"; //France
            iso3To2Map["FRO"] = "FO"; //Faroe Islands
            iso3To2Map["FSM"] = "FM"; //Micronesia, Federated States of
            iso3To2Map["GAB"] = "GA"; //Gabon
            iso3To2Map["GBR"] = "GB"; //United Kingdom
            iso3To2Map["GEO"] = "GE"; //Georgia
            iso3To2Map["GGY"] = "GG"; //Guernsey
            iso3To2Map["GHA"] = "GH"; //Ghana
            iso3To2Map["GIB"] = "GI"; //Gibraltar
            iso3To2Map["GIN"] = "GN"; //Guinea
            iso3To2Map["GLP"] = "GP"; //Guadeloupe
            iso3To2Map["GMB"] = "GM"; //Gambia
            iso3To2Map["GNB"] = "GW"; //Guinea-Bissau
            iso3To2Map["GNQ"] = "GQ"; //Equatorial Guinea
            iso3To2Map["GRC"] = "GR"; //Greece
            iso3To2Map["GRD"] = "GD"; //Grenada
            iso3To2Map["GRL"] = "GL"; //Greenland
            iso3To2Map["GTM"] = "GT"; //Guatemala
            iso3To2Map["GUF"] = "GF"; //French Guiana
            iso3To2Map["GUM"] = "GU"; //Guam
            iso3To2Map["GUY"] = "GY"; //Guyana
            iso3To2Map["HKG"] = "HK"; //Hong Kong
            iso3To2Map["HMD"] = "HM"; //Heard Island and McDonald Islands
            iso3To2Map["HND"] = "HN"; //Honduras
            iso3To2Map["HRV"] = "HR"; //Croatia
            iso3To2Map["HTI"] = "HT"; //Haiti
            iso3To2Map["HUN"] = "HU"; //Hungary
            iso3To2Map["IDN"] = "ID"; //Indonesia
            iso3To2Map["IMN"] = "IM"; //Isle of Man
            iso3To2Map["IND"] = "IN"; //India
            iso3To2Map["IOT"] = "IO"; //British Indian Ocean Territory
            iso3To2Map["IRL"] = "IE"; //Ireland
            iso3To2Map["IRN"] = "IR"; //Iran, Islamic Republic of
            iso3To2Map["IRQ"] = "IQ"; //Iraq
            iso3To2Map["ISL"] = "IS"; //Iceland
            iso3To2Map["ISR"] = "IL"; //Israel
            iso3To2Map["ITA"] = "IT"; //Italy
            iso3To2Map["JAM"] = "JM"; //Jamaica
            iso3To2Map["JEY"] = "JE"; //Jersey
            iso3To2Map["JOR"] = "JO"; //Jordan
            iso3To2Map["JPN"] = "JP"; //Japan
            iso3To2Map["KAZ"] = "KZ"; //Kazakhstan
            iso3To2Map["KEN"] = "KE"; //Kenya
            iso3To2Map["KGZ"] = "KG"; //Kyrgyzstan
            iso3To2Map["KHM"] = "KH"; //Cambodia
            iso3To2Map["KIR"] = "KI"; //Kiribati
            iso3To2Map["KNA"] = "KN"; //Saint Kitts and Nevis
            iso3To2Map["KOR"] = "KR"; //Korea, Republic of
            iso3To2Map["KWT"] = "KW"; //Kuwait
            iso3To2Map["LAO"] = "LA"; //Lao People's Democratic Republic
            iso3To2Map["LBN"] = "LB"; //Lebanon
            iso3To2Map["LBR"] = "LR"; //Liberia
            iso3To2Map["LBY"] = "LY"; //Libya
            iso3To2Map["LCA"] = "LC"; //Saint Lucia
            iso3To2Map["LIE"] = "LI"; //Liechtenstein
            iso3To2Map["LKA"] = "LK"; //Sri Lanka
            iso3To2Map["LSO"] = "LS"; //Lesotho
            iso3To2Map["LTU"] = "LT"; //Lithuania
            iso3To2Map["LUX"] = "LU"; //Luxembourg
            iso3To2Map["LVA"] = "LV"; //Latvia
            iso3To2Map["MAC"] = "MO"; //Macao
            iso3To2Map["MAF"] = "MF"; //Saint Martin (French part)
            iso3To2Map["MAR"] = "MA"; //Morocco
            iso3To2Map["MCO"] = "MC"; //Monaco
            iso3To2Map["MDA"] = "MD"; //Moldova, Republic of
            iso3To2Map["MDG"] = "MG"; //Madagascar
            iso3To2Map["MDV"] = "MV"; //Maldives
            iso3To2Map["MEX"] = "MX"; //Mexico
            iso3To2Map["MHL"] = "MH"; //Marshall Islands
            iso3To2Map["MKD"] = "MK"; //Macedonia, Republic of
            iso3To2Map["MLI"] = "ML"; //Mali
            iso3To2Map["MLT"] = "MT"; //Malta
            iso3To2Map["MMR"] = "MM"; //Myanmar
            iso3To2Map["MNE"] = "ME"; //Montenegro
            iso3To2Map["MNG"] = "MN"; //Mongolia
            iso3To2Map["MNP"] = "MP"; //Northern Mariana Islands
            iso3To2Map["MOZ"] = "MZ"; //Mozambique
            iso3To2Map["MRT"] = "MR"; //Mauritania
            iso3To2Map["MSR"] = "MS"; //Montserrat
            iso3To2Map["MTQ"] = "MQ"; //Martinique
            iso3To2Map["MUS"] = "MU"; //Mauritius
            iso3To2Map["MWI"] = "MW"; //Malawi
            iso3To2Map["MYS"] = "MY"; //Malaysia
            iso3To2Map["MYT"] = "YT"; //Mayotte
            iso3To2Map["NAM"] = "NA"; //Namibia
            iso3To2Map["NCL"] = "NC"; //New Caledonia
            iso3To2Map["NER"] = "NE"; //Niger
            iso3To2Map["NFK"] = "NF"; //Norfolk Island
            iso3To2Map["NGA"] = "NG"; //Nigeria
            iso3To2Map["NIC"] = "NI"; //Nicaragua
            iso3To2Map["NIU"] = "NU"; //Niue
            iso3To2Map["NLD"] = "NL"; //Netherlands
            iso3To2Map["NOR"] = "NO"; //Norway
            iso3To2Map["NPL"] = "NP"; //Nepal
            iso3To2Map["NRU"] = "NR"; //Nauru
            iso3To2Map["NZL"] = "NZ"; //New Zealand
            iso3To2Map["OMN"] = "OM"; //Oman
            iso3To2Map["PAK"] = "PK"; //Pakistan
            iso3To2Map["PAN"] = "PA"; //Panama
            iso3To2Map["PCN"] = "PN"; //Pitcairn
            iso3To2Map["PER"] = "PE"; //Peru
            iso3To2Map["PHL"] = "PH"; //Philippines
            iso3To2Map["PLW"] = "PW"; //Palau
            iso3To2Map["PNG"] = "PG"; //Papua New Guinea
            iso3To2Map["POL"] = "PL"; //Poland
            iso3To2Map["PRI"] = "PR"; //Puerto Rico
            iso3To2Map["PRK"] = "KP"; //Korea, Democratic People's Republic of
            iso3To2Map["PRT"] = "PT"; //Portugal
            iso3To2Map["PRY"] = "PY"; //Paraguay
            iso3To2Map["PSE"] = "PS"; //Palestinian Territory, Occupied
            iso3To2Map["PYF"] = "PF"; //French Polynesia
            iso3To2Map["QAT"] = "QA"; //Qatar
            iso3To2Map["REU"] = "RE"; //Réunion
            iso3To2Map["ROU"] = "RO"; //Romania
            iso3To2Map["RUS"] = "RU"; //Russian Federation
            iso3To2Map["RWA"] = "RW"; //Rwanda
            iso3To2Map["SAU"] = "SA"; //Saudi Arabia
            iso3To2Map["SDN"] = "SD"; //Sudan
            iso3To2Map["SEN"] = "SN"; //Senegal
            iso3To2Map["SGP"] = "SG"; //Singapore
            iso3To2Map["SGS"] = "GS"; //South Georgia and the South Sandwich Islands
            // SHN (St Helena, Ascension and Tristan da Cunha) is listed separately from ASC and
            // TAA. Each has its own alpha-2 code, so all three stay distinct in the reverse table.
            iso3To2Map["SHN"] = "SH"; //Saint Helena, Ascension and Tristan da Cunha
            iso3To2Map["SJM"] = "SJ"; //Svalbard and Jan Mayen
            iso3To2Map["SLB"] = "SB"; //Solomon Islands
            iso3To2Map["SLE"] = "SL"; //Sierra Leone
            iso3To2Map["SLV"] = "SV"; //El Salvador
            iso3To2Map["SMR"] = "SM"; //San Marino
            iso3To2Map["SOM"] = "SO"; //Somalia
            iso3To2Map["SPM"] = "PM"; //Saint Pierre and Miquelon
            iso3To2Map["SRB"] = "RS"; //Serbia
            iso3To2Map["SSD"] = "SS"; //South Sudan
            iso3To2Map["STP"] = "ST"; //Sao Tome and Principe
            iso3To2Map["SUR"] = "SR"; //Suriname
            iso3To2Map["SVK"] = "SK"; //Slovakia
            iso3To2Map["SVN"] = "SI"; //Slovenia
            iso3To2Map["SWE"] = "SE"; //Sweden
            iso3To2Map["SWZ"] = "SZ"; //Swaziland
            iso3To2Map["SXM"] = "SX"; //Sint Maarten (Dutch part)
            iso3To2Map["SYC"] = "SC"; //Seychelles
            iso3To2Map["SYR"] = "SY"; //Syrian Arab Republic
            iso3To2Map["TAA"] = "TA"; //Tristan da Cunha
            iso3To2Map["TCA"] = "TC"; //Turks and Caicos Islands
            iso3To2Map["TCD"] = "TD"; //Chad
            iso3To2Map["TGO"] = "TG"; //Togo
            iso3To2Map["THA"] = "TH"; //Thailand
            iso3To2Map["TJK"] = "TJ"; //Tajikistan
            iso3To2Map["TKL"] = "TK"; //Tokelau
            iso3To2Map["TKM"] = "TM"; //Turkmenistan
            iso3To2Map["TLS"] = "TL"; //Timor-Leste
            iso3To2Map["TON"] = "TO"; //Tonga
            iso3To2Map["TTO"] = "TT"; //Trinidad and Tobago
            iso3To2Map["TUN"] = "TN"; //Tunisia
            iso3To2Map["TUR"] = "TR"; //Turkey
            iso3To2Map["TUV"] = "TV"; //Tuvalu
            iso3To2Map["TWN"] = "TW"; //Taiwan, Province of China
            iso3To2Map["TZA"] = "TZ"; //Tanzania, United Republic of
            iso3To2Map["UGA"] = "UG"; //Uganda
            iso3To2Map["UKR"] = "UA"; //Ukraine
            iso3To2Map["UMI"] = "UM"; //United States Minor Outlying Islands
            iso3To2Map["URY"] = "UY"; //Uruguay
            iso3To2Map["USA"] = "US"; //United States
            iso3To2Map["UZB"] = "UZ"; //Uzbekistan
            iso3To2Map["VAT"] = "VA"; //Holy See (Vatican City State)
            iso3To2Map["VCT"] = "VC"; //Saint Vincent and the Grenadines
            iso3To2Map["VEN"] = "VE"; //Venezuela, Bolivarian Republic of
            iso3To2Map["VGB"] = "VG"; //Virgin Islands, British
            iso3To2Map["VIR"] = "VI"; //Virgin Islands, U.S.
            iso3To2Map["VNM"] = "VN"; //Viet Nam
            iso3To2Map["VUT"] = "VU"; //Vanuatu
            iso3To2Map["WLF"] = "WF"; //Wallis and Futuna
            iso3To2Map["WSM"] = "WS"; //Samoa
            iso3To2Map["YEM"] = "YE"; //Yemen
            iso3To2Map["ZAF"] = "ZA"; //South Africa
            iso3To2Map["ZMB"] = "ZM"; //Zambia
            iso3To2Map["ZWE"] = "ZW"; //Zimbabwe


            return iso3To2Map;
        }

        /// <summary>
        /// Returns the alpha-3 code for an alpha-2 code regardless of letter case, for example "gb"
        /// gives "GBR". An unknown code gives null instead of throwing. A null argument makes
        /// Dictionary.TryGetValue throw ArgumentNullException.
        /// </summary>
        public static string GetISO3(string iso2)
        {
            string iso3;
            // The return value of TryGetValue is ignored, because on a miss the out variable is
            // set to null, which is the intended result.
            _iso2To3Map.Value.TryGetValue(iso2, out iso3);
            return iso3;
        }
    }
}
