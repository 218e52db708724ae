using ProtoBuf;
using System.Collections.Generic;
using System.Text;

namespace ProtoDataModel
{
    [ProtoContract()]
    public class PuzzleMessage
    {

        private string _id;
        private int _price;
        private string _thumbnailImage;
        private string _previewImage;
        private string _fullImage;
        private List<string> _categories;
        private string _releaseDate;
        private int _popularity;
        private string _copyright;
        private bool _isLandscape;
        private List<KeyValueMessage> _names;
        private List<Tag> _tags;
        private int _discount;
        private string _marketingBoxID;

        /// <summary>
        /// The numbers in ProtoMember are the wire identity of each member. Renumbering one stops
        /// payloads written with the old number from filling it.
        /// </summary>
        [ProtoMember(1, IsRequired = true)]
        public string id
        {
            get { return _id; }
            set { _id = value; }
        }

        [ProtoMember(2, IsRequired = true)]
        public int price
        {
            get { return _price; }
            set { _price = value; }
        }

        [ProtoMember(3, IsRequired = true)]
        public string thumbnailImage
        {
            get { return _thumbnailImage; }
            set { _thumbnailImage = value; }
        }

        [ProtoMember(4, IsRequired = true)]
        public string previewImage
        {
            get { return _previewImage; }
            set { _previewImage = value; }
        }

        [ProtoMember(5, IsRequired = true)]
        public string fullImage
        {
            get { return _fullImage; }
            set { _fullImage = value; }
        }

        [ProtoMember(6, IsRequired = true)]
        public List<string> categories
        {
            get { return _categories; }
            set { _categories = value; }
        }

        /// <summary>
        /// Kept as a plain string, so no date format or parsing is enforced here.
        /// </summary>
        [ProtoMember(7, IsRequired = true)]
        public string releaseDate
        {
            get { return _releaseDate; }
            set { _releaseDate = value; }
        }

        [ProtoMember(8, IsRequired = true)]
        public int popularity
        {
            get { return _popularity; }
            set { _popularity = value; }
        }

        [ProtoMember(9, IsRequired = true)]
        public string copyright
        {
            get { return _copyright; }
            set { _copyright = value; }
        }

        [ProtoMember(10, IsRequired = true)]
        public bool isLandscape
        {
            get { return _isLandscape; }
            set { _isLandscape = value; }
        }

        [ProtoMember(11, IsRequired = true)]
        public List<KeyValueMessage> names
        {
            get { return _names; }
            set { _names = value; }
        }

        [ProtoMember(12, IsRequired = true)]
        public List<Tag> tags
        {
            get { return _tags; }
            set { _tags = value; }
        }

        /// <summary>
        /// Optional field: with no initializer, a puzzle whose discount is never set holds 0.
        /// </summary>
        [ProtoMember(13, IsRequired = false)]
        public int discount
        {
            get { return _discount; }
            set { _discount = value; }
        }

        /// <summary>
        /// Optional and without an initializer, so it is null until set, which ToString prints as
        /// empty quotes.
        /// </summary>
        [ProtoMember(14, IsRequired = false)]
        public string marketingBoxID
        {
            get { return _marketingBoxID; }
            set { _marketingBoxID = value; }
        }

        public override string ToString()
        {
            StringBuilder sb = new StringBuilder();
            // The output order differs from the field numbers: isLandscape is printed before
            // releaseDate, and tags and discount are not printed at all.
            sb.Append("id: '").Append(id).
                    Append("', price: '").Append(price).
                    Append("', thumbnailImage: '").Append(thumbnailImage).
                    Append("', previewImage: '").Append(previewImage).
                    Append("', fullImage: '").Append(fullImage).
                    Append("', categories: '").Append(categories[0]);
            // categories[0] was already appended, so the loop starts at 1 and puts ", " only
            // between entries; for example, nature and animals print as nature, animals. A null or
            // empty categories list throws before this point.
            for (int i = 1; i < categories.Count; i++)
            {
                sb.Append(", ").Append(categories[i]);
            }
            sb.Append("', isLandscape: '").Append(isLandscape).
                    Append("', releaseDate: '").Append(releaseDate).
                    Append("', popularity: '").Append(popularity).
                    Append("', copyright: '").Append(copyright).
                    Append("', names: '").Append(names[0]);
            // Follows the same pattern for names, each printed through KeyValueMessage.ToString.
            // names also needs at least one entry.
            for (int i = 1; i < names.Count; i++)
            {
                sb.Append(", ").Append(names[i]);
            }
            sb.Append("', marketingBoxID : '");
            // A null marketingBoxID leaves the final quotes empty. This is the last item printed.
            if ( marketingBoxID != null ) {
                sb.Append( marketingBoxID );
            }
            sb.Append("'");
            return sb.ToString();
        }

    }
}
