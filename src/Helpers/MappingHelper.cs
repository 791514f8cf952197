/*
 * Turns integer-keyed dictionaries into NEST property mappings, where each key becomes a field
 * name written in invariant culture and only keys with a positive value get a field.
 * SearchGroupMappings maps each such key as a text field with keyword and norms-free text
 * subfields. SpecificationTypeMappings maps each such key as a non-dynamic object whose inner
 * properties come from SpecMapping, passing the dictionary value on as its boost argument.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using Nest;
using ValmeDex.ElasticSearch.NEST.ElasticModels;

namespace ValmeDex.ElasticSearch.NEST.Helpers
{
    internal class MappingHelper
    {
        //Helpers
        public static string DateFormatString
        {
            get { return "yyyyDDD"; }
        }

        //Index mapping
        public static PropertiesDescriptor<Dictionary<int, string>> SearchGroupMappings(
            Dictionary<int, int> SearchGroups)
        {
            // An empty dictionary, or one with no positive values, yields a descriptor with no
            // properties.
            var props = new PropertiesDescriptor<Dictionary<int, string>>();

            foreach (var SearchGroup in SearchGroups)
            {
                // Invariant culture keeps the field name as plain digits whatever the thread
                // culture, so key 12 always maps to field "12".
                var fieldName = SearchGroup.Key.ToString(CultureInfo.InvariantCulture);
                var searchGroupfields =
                    new PropertiesDescriptor<Dictionary<int, string>>()
                        .Keyword(k => k.Name("keyword"))
                        //untouched text, no analysis for keyword queries or aggregation
                        .Text(no => no.Name("norms_omitted").Norms(false) //searching
                        );
                // Example: {5: 2, 7: 0} maps field "5" with subfields 5.keyword and
                // 5.norms_omitted, and skips key 7 entirely.
                if (SearchGroup.Value > 0)
                {
                    props.Text(t => t.Name(fieldName).Fields(f => searchGroupfields)); //search by the number
                }
            }

            return props;
        }

        public static PropertiesDescriptor<Dictionary<int, SpecificationModel>> SpecificationTypeMappings(
            Dictionary<int, int> specTypes)
        {
            var props = new PropertiesDescriptor<Dictionary<int, SpecificationModel>>();
            foreach (var type in specTypes)
            {
                var key = type.Key.ToString(CultureInfo.InvariantCulture);
                if (type.Value > 0)
                {
                    // Dynamic(false) keeps properties that SpecMapping does not declare from being
                    // indexed or added to this object's mapping.
                    props.Object<SpecificationModel>(sm => sm
                        .Name(key)
                        .Dynamic(false)
                        .Properties(smProps => SpecMapping(type.Value))
                    );
                }
            }

            return props;
        }

        /// <summary>
        /// Maps DisplayOptions, SpecTypeId and SpecificationId as integer numbers, and Value as
        /// text with a norms-free text subfield plus keyword subfields named untouched and keyword.
        /// </summary>
        internal static PropertiesDescriptor<SpecificationModel> SpecMapping(int boost)
        {
            var props =
                new PropertiesDescriptor<SpecificationModel>()
                    .Number(k => k.Name(o => o.DisplayOptions).Type(NumberType.Integer))
                    .Number(k => k.Name(o => o.SpecTypeId).Type(NumberType.Integer))
                    .Number(k => k.Name(o => o.SpecificationId).Type(NumberType.Integer));
            if (boost > 0) //search by the number
            {
                props.Text(k => k.Name(o => o.Value).Fields(f => f.Text(no =>
                        no.Name("norms_omitted").Norms(false)) //search untouched
                    .Keyword(no => no.Name("untouched")) //searchable and aggregatable
                    .Keyword(fk => fk.Name("keyword")) //searchable and aggregatable
                ));
            }
            else
            {
                props.Text(k => k.Name(o => o.Value).Fields(f => f.Text(no =>
                        no.Name("norms_omitted").Norms(false)) //search untouched
                    .Keyword(no => no.Name("untouched")) //searchable and aggregatable
                    .Keyword(fk => fk.Name("keyword")) //searchable and aggregatable
                ));
            }

            return props;
        }
    }
}
