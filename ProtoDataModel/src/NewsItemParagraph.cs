/*
 * Protobuf message for one paragraph: a required pool of RestrictedItemMessage text entries and a
 * type string, plus optional style names and an optional link pool. ToString prints the text
 * entries in full through their own ToString, but prints only the data of each link.
 */
using System.Collections.Generic;
using System.Text;
using ProtoBuf;

namespace ProtoDataModel
{
    [ProtoContract]
    public class NewsItemParagraph
    {
        private List<RestrictedItemMessage> _textPool;
        private string _type;
        private List<string> _styles;
        private List<RestrictedItemMessage> _linkPool;

        [ProtoMember(1, IsRequired = true)]
        public List<RestrictedItemMessage> textPool
        {
            get { return _textPool; }
            set { _textPool = value; }
        }

        [ProtoMember(2, IsRequired = true)]
        public string type
        {
            get { return _type; }
            set { _type = value; }
        }

        [ProtoMember(3, IsRequired = false)]
        public List<string> styles
        {
            get { return _styles; }
            set { _styles = value; }
        }

        [ProtoMember(4, IsRequired = false)]
        public List<RestrictedItemMessage> linkPool
        {
            get { return _linkPool; }
            set { _linkPool = value; }
        }

        /// <summary>
        /// textPool must be non-null and non-empty, since textPool[0] is read first, while a null
        /// styles or linkPool prints empty quotes. For example, one text entry with data Hi, type
        /// body and no styles gives textPool: 'language: '', countries: '', data: 'Hi'', type:
        /// 'body', styles: '', linkPool: ''.
        /// </summary>
        public override string ToString()
        {
            StringBuilder builder = new StringBuilder();
            builder.Append("textPool: '").Append(textPool[0]);
            for (int i = 1; i < textPool.Count; ++i)
            {
                builder.Append(", ").Append(textPool[i]);
            }
            builder.Append("', type: '").Append(type);
            builder.Append("', styles: '");
            if (styles != null)
            {
                foreach (string style in styles)
                {
                    builder.Append(style).Append(" ");
                }
            }
            builder.Append("', linkPool: '");
            if (linkPool != null)
            {
                foreach (RestrictedItemMessage item in linkPool)
                {
                    builder.Append(item.data).Append(" ");
                }
            }
            builder.Append("'");
            return builder.ToString();
        }
    }
}
