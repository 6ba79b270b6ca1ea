/*
 * Product record holding id, name, description, price and picture URL. Basket fills it from the
 * columns of the good table.
 */
namespace Evlelor.Core.Goods
{
    public class Good
    {
        public Good()
        {
        }

        public Good(int id, string name, string description, double price)
        {
            this.Id = id;
            this.Name = name;
            this.Description = description;
            this.Price = price;
        }

        public int Id { get; set; }

        public string Name { get; set; }

        public string Description { get; set; }

        public double Price { get; set; }

        public string PictureUrl { get; set; }
    }
}
