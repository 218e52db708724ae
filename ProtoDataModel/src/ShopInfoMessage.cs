/*
 * Protobuf message gathering the shop contents: puzzles, promos, categories, marketing boxes,
 * reusable link views and news items, each a required list at tags 1 to 6. It ties the model's
 * message types together: promos are PromoItemMessage, marketing boxes hold LinkBlockMessage
 * lists, and news items hold paragraphs of RestrictedItemMessage text. ToString prints a short
 * summary rather than the full contents.
 */
using System.Collections.Generic;
using ProtoBuf;
using System.Text;

namespace ProtoDataModel
{
    [ProtoContract]
    public class ShopInfoMessage
    {
        private List<PuzzleMessage> _puzzles;
        private List<PromoItemMessage> _promos;
        private List<CategoryMessage> _categories;
        private List<MarketingBoxMessage> _marketingBoxes;
        private List<LinkViewMessage> _reusableViews;
        private List<NewsItemMessage> _news;

        [ProtoMember(1, IsRequired = true)]
        public List<PuzzleMessage> puzzles
        {
            get { return _puzzles; }
            set { _puzzles = value; }
        }

        [ProtoMember(2, IsRequired = true)]
        public List<PromoItemMessage> promos
        {
            get { return _promos; }
            set { _promos = value; }
        }

        [ProtoMember(3, IsRequired = true)]
        public List<CategoryMessage> categories
        {
            get { return _categories; }
            set { _categories = value; }
        }

        [ProtoMember(4, IsRequired = true)]
        public List<MarketingBoxMessage> marketingBoxes
        {
            get { return _marketingBoxes; }
            set { _marketingBoxes = value; }
        }

        [ProtoMember(5, IsRequired = true)]
        public List<LinkViewMessage> reusableViews
        {
            get { return _reusableViews; }
            set { _reusableViews = value; }
        }

        [ProtoMember(6, IsRequired = true)]
        public List<NewsItemMessage> news
        {
            get { return _news; }
            set { _news = value; }
        }

        /// <summary>
        /// Prints one identifier per element, each followed by a space. Puzzles, promos,
        /// categories, marketing boxes and views print their id, and news items print their
        /// startDate, since NewsItemMessage has no id. A null list prints empty quotes, but a null
        /// element inside a list throws NullReferenceException. For example, promos [p1, p2] with
        /// news null give promos: 'p1 p2 ' and news: ''.
        /// </summary>
        public override string ToString()
        {
            StringBuilder builder = new StringBuilder();
            builder.Append("puzzles: '");
            if (puzzles != null)
            {
                foreach (PuzzleMessage puzzle in puzzles)
                {
                    builder.Append(puzzle.id).Append(" ");
                }
            }

            builder.Append("', promos: '");
            if (promos != null)
            {
                foreach (PromoItemMessage promo in promos)
                {
                    builder.Append(promo.id).Append(" ");
                }
            }

            builder.Append("', categories: '");
            if (categories != null)
            {
                foreach (CategoryMessage category in categories)
                {
                    builder.Append(category.id).Append(" ");
                }
            }

            builder.Append("', marketingBoxes: '");
            if (marketingBoxes != null)
            {
                foreach (MarketingBoxMessage marketingBox in marketingBoxes)
                {
                    builder.Append(marketingBox.id).Append(" ");
                }
            }

            builder.Append("', reusableViews: '");
            if (reusableViews != null)
            {
                foreach (LinkViewMessage reusableView in reusableViews)
                {
                    builder.Append(reusableView.id).Append(" ");
                }
            }

            builder.Append("', news: '");
            if (news != null)
            {
                foreach (NewsItemMessage message in news)
                {
                    builder.Append(message.startDate).Append(" ");
                }
            }

            builder.Append("'");
            return builder.ToString();
        }
    }
}
