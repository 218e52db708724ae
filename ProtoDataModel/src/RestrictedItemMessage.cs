/*
 * Protobuf message for one piece of data with optional language and country restrictions; only
 * data, at tag 3, is required. The shown messages hold these items in text, link and view pools.
 */
using System.Collections.Generic;
using ProtoBuf;
using System.Text;

namespace ProtoDataModel
{
    [ProtoContract]
	public class RestrictedItemMessage
	{
		private string _language;
		private List<string> _countries;
		private string _data;

        [ProtoMember(1, IsRequired = false)]
        public string language
        {
            get { return _language; }
            set { _language = value; }
        }

        [ProtoMember(2, IsRequired = false)]
        public List<string> countries
        {
            get { return _countries; }
            set { _countries = value; }
        }

        [ProtoMember(3, IsRequired = true)]
        public string data
        {
            get { return _data; }
            set { _data = value; }
        }

        /// <summary>
        /// A null language or countries list leaves empty quotes, and each country is followed by a
        /// space. For example, language en, countries [US, CA] and data Hi give language: 'en',
        /// countries: 'US CA ', data: 'Hi'.
        /// </summary>
        public override string ToString()
        {
            StringBuilder builder = new StringBuilder("language: '");
            if (language != null)
            {
                builder.Append(language);
            }
            builder.Append("', countries: '");
            if (countries != null)
            {
                foreach (string country in countries)
                {
                    builder.Append(country).Append(" ");
                }
            }

            builder.Append("', data: '").Append(data);

            builder.Append("'");
            return builder.ToString();
        }
	}
}
